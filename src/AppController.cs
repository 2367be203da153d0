/*
 * Acts as the scene's central coordinator: Awake creates the shared AppModel, DataLoader and
 * VuforiaController, wires the loader's progress, abort, server-unavailable and finished events to
 * UI handlers, registers for push notifications and then starts loading. When the loader finishes,
 * the collection list is initialised with a callback that reveals it and hides the loading screen,
 * and in-app purchase product data is requested. The menu methods switch views by hiding the main
 * panels first, and they turn camera tracking on only in play mode. Purchases and restores mark a
 * product as owned by storing "true" in PlayerPrefs under its product id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia;
using BestHTTP;
using Prime31;

public class AppController : MonoBehaviour
{
	/// <summary>
	/// Set the first time the review dialog is created, so CollectionFromPlayMode opens it at most
	/// once per run. The persistent "reviewed" PlayerPrefs key is checked separately.
	/// </summary>
	bool isReviewDialogShowed = false;

    #region [ Constants ]
    public static readonly string API_TOKEN = "YOUR_API_TOKEN";
    public static readonly string APP_VERSION = "1.0";
    public static readonly string ANDROID_SENDER_ID = "YOUR_ANDROID_SENDER_ID";
    #endregion [ Constants ]

    #region [ Variables ]
    #region [ Singleton ]
    /// <summary>
    /// Singleton instance
    /// </summary>
    private static AppController _instance;
    /// <summary>
    /// Assigned only by the first Awake. Later instances leave it unchanged and skip all setup.
    /// </summary>
    public static AppController Instance
    {
        get
        {
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    #endregion [ Singleton ]

    #region [ Not Visible ]
    /// <summary>
    /// A lot of functions in one place
    /// Downloading files and extracting archive 
    /// </summary>
    private DataLoader _dataLoader;
    public DataLoader DataLoader
    {
        get
        {
            return _dataLoader;
        }
    }

    /// <summary>
    /// Object for working with Vuforia SDK
    /// </summary>
    private VuforiaController _vuforiaController;
    public VuforiaController VuforiaController
    {
        get
        {
            return _vuforiaController;
        }
    }

    /// <summary>
    /// Created in Awake before the loader and the Vuforia controller, because
    /// VuforiaController.Initialize reads it through Instance.AppModel.
    /// </summary>
    private AppModel _appModel;
    public AppModel AppModel
    {
        get
        {
            return _appModel;
        }
    }
    #endregion [ Not Visible ]

    [Space(20)]
    [SerializeField]
    private ScreenShotController _screenShotController;

    [SerializeField]
    [Space(20)]
    private Transform _transformCanvas;
    public Transform TransformCanvas
    {
        get
        {
            return _transformCanvas;
        }
    }

    /// <summary>
    /// A screen that displays data downloading progress
    /// </summary>
    [SerializeField]
    private LoaderView _loaderView;

    #endregion [ Variables ]

    #region [ Methods Unity ]
    /// <summary>
    /// Order matters here. Instance and the model must exist before the two controllers initialise,
    /// and the loader's handlers are attached before Initialize is called, so events raised during
    /// it reach them.
    /// </summary>
    void Awake()
    {
        // A second AppController returns here without creating anything, which leaves the first
        // one as the singleton.
        if (Instance != null)
        {
            return;
        }

        Instance = this;
        _appModel = new AppModel();

        _dataLoader = new DataLoader();
        _vuforiaController = new VuforiaController();

        _dataLoader.UpdatingFinished += DataLoader_UpdatingFinished;
        _dataLoader.DataDownloading += DataLoader_DataDownloading;
        _dataLoader.DownloadingAborted += DataLoader_DownloadingAborted;
        _dataLoader.ServerUnavailable += DataLoader_ServerUnavailable;


        // GCM Initialization
        GoogleCloudMessagingManager.registrationSucceededEvent += RemoteRegistrationSucceededEvent;
        // The registration token arrives later through RemoteRegistrationSucceededEvent, which
        // forwards it to the backend.
        Prime31.GoogleCloudMessaging.register(ANDROID_SENDER_ID);

        _dataLoader.Initialize();
        _vuforiaController.Initialize();

        _playModeView.Init(null);
    }

    /// <summary>
    /// Unsubscribes from the static GCM event and from the loader events before releasing, so no
    /// callback reaches this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        GoogleCloudMessagingManager.registrationSucceededEvent -= RemoteRegistrationSucceededEvent;

        _dataLoader.UpdatingFinished -= DataLoader_UpdatingFinished;
        _dataLoader.DataDownloading -= DataLoader_DataDownloading;
        _dataLoader.DownloadingAborted -= DataLoader_DownloadingAborted;
        _dataLoader.ServerUnavailable -= DataLoader_ServerUnavailable;

        _dataLoader.Release();
        _vuforiaController.Release();

        _vuforiaController = null;
        _dataLoader = null;
        _appModel = null;
    }

    #endregion [ Methods Unity ]

    #region [ Custom Methods Public ]

    /// <summary>
    /// Runs when leaving play mode. It restarts the background music with a one-second fade, shows
    /// the collection list (which stops tracking and unloads the datasets) and may open the review
    /// dialog.
    /// </summary>
    public void CollectionFromPlayMode()
    {
        SoundManager.instance.PlayBackgroundMusic(eSounds.Music, 1);
        CollectionList();
		
		// The dialog is opened only when no "reviewed" key is stored, at least one LoadEffect
		// coroutine has run to its end since launch, and it has not yet been shown this run. It is
		// parented to the collection list view.
		if (!PlayerPrefs.HasKey ("reviewed") && TrackableEventHandler.FirstRevivalCompleted && !isReviewDialogShowed) {
			isReviewDialogShowed = true;
			_appReviewView = (AppReviewView)DialogFactory.CreateAppReview(_collectionListView.transform);
		}
    }

    /// <summary>
    /// True when the info, present or review window exists and its GameObject is active. Windows
    /// that were never created or were destroyed fail the null checks and count as closed.
    /// </summary>
    public bool IsOtherWindowsOpened()
    {
        return (_infoView != null && _infoView.gameObject != null && _infoView.gameObject.activeSelf) || (_presentWindowView != null && _presentWindowView.gameObject != null && _presentWindowView.gameObject.activeSelf) || (_appReviewView != null && _appReviewView.gameObject != null && _appReviewView.gameObject.activeSelf);
    }
    #region [ Main Menu ]

    /// <summary>
    /// Tracking is stopped before the datasets are unloaded. UnloadDataSetFromMemory returns early
    /// if nothing was loaded.
    /// </summary>
    public void CollectionList()
    {
        HideAll();
        _vuforiaController.SwitchTracking(false);
        _collectionListView.Show();
        this.VuforiaController.UnloadDataSetFromMemory();
    }

    public void Settings()
    {
        HideAll();
        _settingsView.Show();
    }

    /// <summary>
    /// Opens on top of the current view, because HideAll is not called here.
    /// </summary>
    public void Info()
    {
        _infoView.Show();
    }

    public void Present()
    {
    }

    [SerializeField]
    AbstractUIView _settingsView;
    [SerializeField]
    AbstractUIView _infoView;
    [SerializeField]
    AbstractUIView _playModeView;
    [SerializeField]
    AbstractUIView _presentWindowView;
	AppReviewView _appReviewView;

    #endregion [ Main Menu ]

    #region [ Play Mode ]

    /// <summary>
    /// Starts the object tracker and shows the play view, then fades the music to silence over one
    /// second.
    /// </summary>
    public void PlayMode()
    {
        HideAll();
        _vuforiaController.SwitchTracking(true);
        _playModeView.Show();
        SoundManager.instance.StopBackgroundMusic(1);
    }

    public List<EffectData> GetEffectsByCollectionId(int id)
    {
        return _appModel.GetEffectsByCollectionId(id);
    }

    public List<CollectionData> GetCollectionsList()
    {
        return _appModel.GetCollectionsList();
    }

    public void Flashlight()
    {

    }

    public void Photo()
    {
        _screenShotController.TakeScreenShot();
    }

    public void Replay()
    {

    }

    public void SwitchCamera()
    {

    }
    #endregion [ Play Mode ]

    [SerializeField]
    CollectionListView _collectionListView;

    #region [ Didn't work ]
    public void Sound()
    {

    }

    public void Music()
    {

    }

    public void Credits()
    {

    }

    public void ClearCache()
    {

    }

    #endregion [ Didn't work ]

    #endregion [ Custom Methods Public ]

    #region [ In App Purchases ]

    private bool _allInitializationsCompleted;

    /// <summary>
    /// Hides the four main panels. The present window and the review dialog are left as they are.
    /// </summary>
    public void HideAll()
    {
        _collectionListView.Hide();
        _settingsView.Hide();
        _infoView.Hide();
        _playModeView.Hide();
    }

	/// <summary>
	/// Only when the purchase succeeds is the product id stored as "true" and onSuccess invoked;
	/// onSuccess may be null. A failed purchase leaves PlayerPrefs unchanged and onSuccess is not
	/// called.
	/// </summary>
	public void PurchaseCollection(CollectionData data, Action onSuccess)
    {
        IAP.purchaseNonconsumableProduct(data.product, (bool didSucceed, string error) =>
        {
            if (didSucceed)
            {
                PlayerPrefs.SetString(data.product, "true");
                if (onSuccess != null)
					onSuccess();
            }
        });
    }

    /// <summary>
    /// Each product id that the store reports as restored is marked as owned, the same way
    /// PurchaseCollection marks it.
    /// </summary>
    public void RestorePurchases()
    {
        IAP.restoreCompletedTransactions(product_id =>
        {
            PlayerPrefs.SetString(product_id, "true");
        });
    }

    /// <summary>
    /// Gathers the product id of every collection that has one, skipping null or empty ids. The
    /// same array is passed as both arguments of requestProductData, and the returned products are
    /// only logged.
    /// </summary>
    void InAppPurchaseInitialization()
    {
        IAP.init(Config.ANDROID_PUBLIC_KEY);

        // request the data on all of our products
        var allTheSkus = new List<string>();

        foreach (var item in _appModel.Collections) {
            if (!String.IsNullOrEmpty(item.Value.product))
                allTheSkus.Add (item.Value.product);
        }

		IAP.requestProductData(allTheSkus.ToArray(), allTheSkus.ToArray(), productList =>
        {
            foreach (var product in productList) {
                Debug.Log(product.productId);
            }

			Prime31.Utils.logObject(productList);
        });
    }
    #endregion

    #region [ Data Downloader ]
    /// <summary>
    /// Runs when the loader reports that all data is updated. The collection list receives a
    /// callback that, when invoked, shows the list, hides the loading screen, initialises settings
    /// and sets _allInitializationsCompleted. IAP setup starts right after Init, without waiting
    /// for that callback.
    /// </summary>
    void DataLoader_UpdatingFinished()
    {
        Action onSuccess = () => {
            _collectionListView.Show();
            _loaderView.Hide();
            _settingsView.Init (null);
            _allInitializationsCompleted = true;
        };
        
        _collectionListView.Init(new object[] { onSuccess });

        InAppPurchaseInitialization();
    }
    #endregion

    #region [ Push notifications ]

    void RemoteRegistrationSucceededEvent (string token) {
        // if you are forwarding this to an external server make sure you use something like SSL since it is sensitive data. Also, this token should
        // *only* be used from the server to post push notifications and should *not* be treated like server authentication
        SendToken(token);
    }


    /// <summary>
    /// Posts the token as form fields, together with the device type, the app id, the current
    /// language in upper case and the API token. The request runs in the background with a
    /// 25-second timeout, and its callback only logs the status code when a response exists.
    /// </summary>
    void SendToken(string token) {

        HTTPRequest request = new HTTPRequest(new Uri("https://backend.example/api/v1/devices/create"), HTTPMethods.Post, delegate (HTTPRequest originalRequest, HTTPResponse response) {
            if (response != null)
                Debug.Log(response.StatusCode);
        });

        request.AddField("device[token]", token);
        request.AddField("device[device_type]", "android");
        request.AddField("device[application_id]", Config.APP_ID.ToString());
        request.AddField("device[lang]", Language.CurrentLanguage().ToString().ToUpper());
        request.AddField("api_token", Config.API_TOKEN);

        // Set some reasonable timeout
        request.Timeout = TimeSpan.FromSeconds(25);

        // Start process the request in the background
        request.Send();
    }


    #endregion

    #region [ Exceptions Handling ]

    /// <summary>
    /// progress is a fraction. For example, 0.374 becomes (int)37.4 = 37 and is shown as "37",
    /// because the cast truncates rather than rounds.
    /// </summary>
    void DataLoader_DataDownloading (float progress)
    {
        int progressInPercents = (int)(progress * 100);
        _loaderView.SetLoadingText(progressInPercents.ToString());
        _loaderView.SetLoadingTextVisible(true);
    }

    bool _isAborted;
    /// <summary>
    /// Aborts every pending HTTP request, then shows a no-connection dialog that is given the
    /// onAborted callback and the message string, and refreshes the collection list.
    /// </summary>
    void DataLoader_DownloadingAborted(Action onAborted)
    {
        // Stop any another requests
        HTTPManager.AbortAllRequests(true);

        string message = "title.internet.problems";
        AbstractUIView dialog = DialogFactory.CreateNotificationNoInternetConnection(TransformCanvas);
        dialog.Init(new object[] { onAborted, message });
        dialog.Show();

        _collectionListView.RefreshCollectionsView();
    }

    /// <summary>
    /// Hides the loading screen behind the server-unavailable dialog, then aborts all outstanding
    /// HTTP requests.
    /// </summary>
    private void DataLoader_ServerUnavailable()
    {
        AbstractUIView dialog = DialogFactory.CreateServerUnavailable(TransformCanvas);
        _loaderView.Hide();
        dialog.Show();

        // Stop any another requests
        HTTPManager.AbortAllRequests(true);
    }
    #endregion
}
