/*
 * Wraps the Vuforia object tracker. Initialize registers a start callback that caches the tracker,
 * sets continuous autofocus and raises VuforiaInitialized. LoadDataSetToMemory loads one dataset
 * file per effect of a collection, attaches a TrackableEventHandler to each new trackable and
 * keeps those handlers in trackables, while UnloadDataSetFromMemory tears the handlers down and
 * destroys all datasets. Loading returns early while the tracker is null, and SwitchCamera does
 * nothing before Vuforia has started.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Vuforia;

public class VuforiaController
{
    public Action  VuforiaInitialized;

    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Object Tracker
    /// Tracking of 3D targets (images, markers, physical objects)
    /// </summary>
    private ObjectTracker _objectTracker;
    public ObjectTracker ObjectTracker
    {
        get
        {
            return _objectTracker;
        }
    }

    // Objects that contain data about the loaded effects 
    public ReadOnlyCollection<TrackableEventHandler> trackables;

    /// <summary>
    /// The Models
    /// </summary>
    /// 
    private AppModel _appModel;
    /// <summary>
    /// Read when the object is constructed; AppController creates this object in its Awake.
    /// </summary>
    private string _pathLocalData = Application.persistentDataPath;
    private bool _isInitialized;


    #endregion // PRIVATE_MEMBER_VARIABLES

    #region [ Methods Unity ]

    /// <summary>
    /// The tracker becomes available only inside the callback, after Vuforia has started. The model
    /// is taken immediately from the AppController singleton, which must already be set.
    /// </summary>
    public void Initialize()
    {
        VuforiaBehaviour.Instance.RegisterVuforiaStartedCallback(() =>
        {
            _objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            _isInitialized = true;
            OnVuforiaInitialized();
        });
        _appModel = AppController.Instance.AppModel;
    }

    public void Release()
    {
        _objectTracker = null;
        _appModel = null;
        trackables = null;
    }

    #endregion // MonoBehaviour METHODS

    #region PUBLIC_METHODS
    /// <summary>
    /// Stops the tracker while the datasets are created and activated, then restarts it. Trackables
    /// still named "New Game Object" are those not yet claimed by an earlier effect. Each of them
    /// is renamed to the effect id, which TrackableEventHandler.Start parses, and is given a
    /// handler and a TurnOffBehaviour.
    /// </summary>
    public void LoadDataSetToMemory (CollectionData collection)
    {
        if (_objectTracker == null) return;

        List<EffectData> effects = _appModel.Effects.Values.Where(x => x.collection_id == collection.id).ToList ();

        List<TrackableEventHandler> loadedTrackables = new List<TrackableEventHandler>();

        _objectTracker.Stop();

        foreach (EffectData effect in effects)
        {
            DataSet dataSet = _objectTracker.CreateDataSet();
            
            string dataSetPath = _pathLocalData + "/collections/" + collection.id + "/" + effect.id + "/dataset0.xml";
			if(dataSet.Load(dataSetPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                IEnumerable<TrackableBehaviour> trackableBehaviours = TrackerManager.Instance
                .GetStateManager().GetTrackableBehaviours();

                foreach (TrackableBehaviour trackable in trackableBehaviours)
                {
                    if(trackable.name == "New Game Object")
                    {
                        trackable.gameObject.name = effect.id.ToString();
                        TrackableEventHandler handler = trackable.gameObject.AddComponent<TrackableEventHandler>();
                        trackable.gameObject.AddComponent<Vuforia.TurnOffBehaviour>();
                        loadedTrackables.Add(handler);
                    }
                }
            }

            // Activate the dataset:
            _objectTracker.ActivateDataSet(dataSet);
        }
        // trackables holds only the handlers created by this call.
        trackables = new ReadOnlyCollection <TrackableEventHandler>(loadedTrackables);
        _objectTracker.Start();
    }

    /// <summary>
    /// Returns early when nothing is loaded. Otherwise each handler destroys its own trackable
    /// behaviour, extended tracking is stopped on every remaining image target, and then all
    /// datasets are destroyed.
    /// </summary>
    public void UnloadDataSetFromMemory()
    {
        if (trackables == null || trackables.Count <=0) return;

        foreach (TrackableEventHandler tracker in trackables)
        {
            tracker.StopTrackableEventHandler();
        }

        IEnumerable<TrackableBehaviour> trackableBehaviours = TrackerManager.Instance
                .GetStateManager().GetTrackableBehaviours();

        foreach (TrackableBehaviour trackable in trackableBehaviours)
        {
            // We need to stop tracking, otherwise duplicate IDs will come up
            ImageTargetBehaviour imageTargetBehaviour = trackable as ImageTargetBehaviour;
            if (imageTargetBehaviour != null)
            {
                imageTargetBehaviour.ImageTarget.StopExtendedTracking();
            }
        }
        trackables = null;
        _objectTracker.DestroyAllDataSets(false);
    }

    

    /// <summary>
    /// Relies on the Initialize callback having already set _objectTracker.
    /// </summary>
    public void SwitchTracking(bool value)
    {
        if (value)
        {
            _objectTracker.Start();
        }
        else
        {
            _objectTracker.Stop();
        }
    }

    #endregion // PUBLIC_METHODS

    void OnVuforiaInitialized()
    {
        if (VuforiaInitialized != null)
            VuforiaInitialized();
    }

    /// <summary>
    /// Ignored before Vuforia has started. The camera is stopped, deinitialised and reopened in the
    /// given direction. The front camera mirrors the video background and the back camera does not,
    /// and focus mode is set again after Start.
    /// </summary>
    public void SwitchCamera(CameraDevice.CameraDirection cameraDirection)
    {
        if (!_isInitialized) return;
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();

        CameraDevice.Instance.Init(cameraDirection);
        VuforiaRenderer.VideoBGCfgData currentVideoBGCfg = VuforiaRenderer.Instance.GetVideoBackgroundConfig();
        currentVideoBGCfg.reflection = cameraDirection == CameraDevice.CameraDirection.CAMERA_FRONT? VuforiaRenderer.VideoBackgroundReflection.VIDEO_BACKGROUND_REFLECTION_ON : VuforiaRenderer.VideoBackgroundReflection.VIDEO_BACKGROUND_REFLECTION_OFF;
        VuforiaRenderer.Instance.SetVideoBackgroundConfig(currentVideoBGCfg);
        CameraDevice.Instance.Start();
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
