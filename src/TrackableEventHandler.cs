/*
 * Attached to each Vuforia trackable created from a dataset, it finds its effect by parsing the
 * GameObject name as an effect id and loads that effect's asset bundle from local storage the
 * first time the target is tracked. A static reference keeps only one handler's effect alive: when
 * another target becomes tracked, the previous handler's coroutines are stopped and its effect is
 * destroyed. Losing tracking hides the effect's renderers and colliders, and an effect left at
 * NOT_FOUND for timeToRemove seconds is destroyed in Update.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Vuforia;

public class TrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    private EffectData _effectData;
    private TrackableBehaviour _mTrackableBehaviour;
    private GameObject _objectEffect;
    private GameObject Region_Capture_Unity;

    public GameObject ObjectEffect
    {
        get { return _objectEffect; }
        private set { _objectEffect = value; }
    }

    /// <summary>
    /// Static and never reset here. It becomes true the first time any LoadEffect coroutine reaches
    /// its end, whether or not the bundle file existed or loaded.
    /// </summary>
    private static bool _firstRevivalCompleted;

    public static bool FirstRevivalCompleted
    {
        get { return _firstRevivalCompleted; }
        private set { _firstRevivalCompleted = value; }
    }

    /// <summary>
    /// The handler that most recently became TRACKED. It is used to tear down that handler's effect
    /// when a different target is found.
    /// </summary>
    static TrackableEventHandler trackableEventHandler = null;
    public GameObject cube;

    #region UNITY_MONOBEHAVIOUR_METHODS

    private void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Init()
    {
    }

    void OnDestroy()
    {
        DestroyEffect();
    }

    /// <summary>
    /// The GameObject name must be a numeric effect id, since VuforiaController renames new
    /// trackables to effect.id. int.Parse throws on any other name.
    /// </summary>
    void Start()
    {
        _mTrackableBehaviour = GetComponent<TrackableBehaviour>();

        if (_mTrackableBehaviour)
        {
            _mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        _effectData = AppController.Instance.AppModel.Effects[int.Parse(gameObject.name)];
        _timer = timeToRemove;
    }

    /// <summary>
    /// Unregisters this handler, has the state manager destroy the trackable's behaviours, and then
    /// destroys the TrackableBehaviour component. VuforiaController.UnloadDataSetFromMemory calls
    /// it for every loaded handler.
    /// </summary>
    public void StopTrackableEventHandler()
    {
        if (_mTrackableBehaviour)
        {
            _mTrackableBehaviour.UnregisterTrackableEventHandler(this);
        }

        TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(_mTrackableBehaviour.Trackable, true);
        Destroy(_mTrackableBehaviour);
    }

    #endregion // UNITY_MONOBEHAVIOUR_METHODS


    #region PUBLIC_METHODS

    /// <summary>
    /// On TRACKED, the removal timer is reset, any other handler's effect is destroyed, and this
    /// effect is loaded if absent or shown again if present. Any other status hides the effect,
    /// except EXTENDED_TRACKED, which keeps it visible.
    /// </summary>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        _status = newStatus;
        if (newStatus == TrackableBehaviour.Status.TRACKED)
        {
            _timer = timeToRemove;
            if (trackableEventHandler != null && trackableEventHandler != this)
            {
                trackableEventHandler.StopAllCoroutines();
                trackableEventHandler.DestroyEffect();
            }

            if (_objectEffect == null)
            {
                // Stopping coroutines first keeps two LoadEffect runs from overlapping when
                // tracking is found again before an earlier load has finished.
                StopAllCoroutines();
                StartCoroutine(LoadEffect());
            }
            else
            {
                OnTrackingFound();
            }

            trackableEventHandler = this;
        }
        else
        {
            if (_objectEffect != null && _status != TrackableBehaviour.Status.EXTENDED_TRACKED)
                OnTrackingLost();
        }

    }

    System.Collections.IEnumerator LoadEffect()
    {
        // Child effects use their parent's bundle: when parent is set, it replaces the id in the
        // path. For example, collection 3, id 12 and parent "7" read
        // collections/3/7/assets/assets.
        string effectID = string.IsNullOrEmpty(_effectData.parent) ? _effectData.id.ToString() : _effectData.parent;
        string path = Application.persistentDataPath + "/collections/" + _effectData.collection_id + "/" + effectID + "/assets/assets";

        if (File.Exists(path))
        {
            WWW www = new WWW("file:" + path);
            www.threadPriority = ThreadPriority.High;
            yield return www;
            // On success, the bundle's main asset is instantiated under this trackable and shown.
            // Unload(false) then frees the bundle while keeping the instantiated object.
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                GameObject go = Instantiate(www.assetBundle.mainAsset, Vector3.zero, Quaternion.identity) as GameObject;
                go.transform.SetParent(transform);
                _objectEffect = go;
                OnTrackingFound();
                www.assetBundle.Unload(false);
            }
            www.Dispose();
        }
		
		FirstRevivalCompleted = true;
    }
    TrackableBehaviour.Status  _status;
    float _timer;

    public float timeToRemove = 5.0f;
    /// <summary>
    /// Counts down only while the status is NOT_FOUND and an effect exists. With timeToRemove at 5,
    /// about five seconds of lost tracking destroy the effect and rearm the timer, and any TRACKED
    /// event resets the timer.
    /// </summary>
    void Update()
    {
        if (_status != TrackableBehaviour.Status.NOT_FOUND)
        {
            return;
        }
        if (_objectEffect == null)
        {
            return;
        }
        _timer -= Time.deltaTime;

        if (_timer <= 0)
        {
            DestroyEffect();
            _timer = timeToRemove;
        }
    }

    #endregion // PUBLIC_METHODS


    #region PRIVATE_METHODS

    void OnTrackingFound()
    {
        Renderer[] rendererComponents = _objectEffect.GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = _objectEffect.GetComponentsInChildren<Collider>(true);
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }
    }

    /// <summary>
    /// After Destroy takes effect, Unity's null check reports _objectEffect as missing, so the next
    /// TRACKED event loads the bundle again.
    /// </summary>
    public void DestroyEffect()
    {
        Resources.UnloadUnusedAssets();

        if (_objectEffect != null)
        {
            Destroy(_objectEffect);
        }
    }

    /// <summary>
    /// Hides the effect rather than destroying it, so OnTrackingFound can show it again without
    /// reloading.
    /// </summary>
    void OnTrackingLost()
    {
        // Disable rendering:
        Renderer[] rendererComponents = _objectEffect.GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = _objectEffect.GetComponentsInChildren<Collider>(true);

        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }
    }

    #endregion // PRIVATE_METHODS
}
