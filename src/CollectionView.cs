/*
 * Drives one collection row: it shows the name and price, chooses which action button is visible
 * and handles the tap. Setup must run first, because it stores the data and fetches the
 * controllers from AppController. A tap walks a fixed chain: purchase if not owned, open the store
 * if the app version differs, enter play mode if the data is valid, and otherwise download the
 * assets with a progress panel. The downloading flag stops OnEnable from redrawing the buttons
 * while a download runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class CollectionView : AbstractUIView
{
	[SerializeField][Space(20)] private Text				_nameLabel;
	[SerializeField] private Text							_textPrice;
	
	[SerializeField][Space(20)] private Image	            _icon;

	[SerializeField][Space(20)] private GameObject          _btnPlayActice;
	[SerializeField]  private GameObject                    _btnPlayInactive;
	[SerializeField]  private GameObject                    _btnBuy;
	[SerializeField]  private GameObject                    _btnUpdate;

	[SerializeField][Space(20)] private CollectionViewDownloading _panelDownloading;

	private bool							_isActiveVersion;
	private bool							_isBought;
	private bool							_isDownloading;
	private CollectionData	_collectionData;
	private DataLoader 						_dataLoader;
	private AppModel						_appModel;
	private VuforiaController 				_vuforiaController;
	private AppController					_appController;
	
	private void Awake()
	{
		Init (new object[]{"Name label"});
	}

	public override void Init(object[] p)
	{
 
	}

	public override void Show ()
	{
		gameObject.SetActive (true);
	}

	public override void Hide ()
	{
		gameObject.SetActive (false);
	}

	public override void UpdateView ()
	{
		
	}

	public void OnButtonPlayClick()
	{
        if (!_isBought)
        {
            _appController.PurchaseCollection(_collectionData, () =>
            {
                // Re-reads ownership once the purchase flow calls back, then redraws the buttons.
                _isBought = _collectionData.product == string.Empty || PlayerPrefs.GetString(_collectionData.product) == "true";
                SetButton();
            });
            return;
        }

        if (!_isActiveVersion)
        {
            Application.OpenURL("market://details?id=org.example.appone");


            return;
        }

		if(_collectionData.isValid)
		{
		  _appController.PlayMode();
		  _vuforiaController.LoadDataSetToMemory(_collectionData);
			return;
		}
		
		// Buttons are hidden first and the panel is shown last, because DisableAllButtons also
		// hides the panel.
		DisableAllButtons ();

        _panelDownloading.Initialize (() => SetButton());
        _panelDownloading.StartSmartProgressBar();
        
        _isDownloading = true;
        // The first callback only clears the flag so OnEnable redraws again; the second forwards
        // each progress amount to the panel.
        _dataLoader.DownloadAssets(_collectionData, () => { _isDownloading = false; }, (amount) => { _panelDownloading.UpdateProgress(amount); });
        _panelDownloading.SetVisible(true);

    }
	
	public void Setup(CollectionData data)
	{
		_collectionData = data;

		_appController = AppController.Instance;
		_dataLoader = _appController.DataLoader;
		_appModel = _appController.AppModel;
		_vuforiaController = _appController.VuforiaController;
		
		_isActiveVersion = _collectionData.app_version == AppController.APP_VERSION;
		// An empty product id means the collection is free; otherwise ownership is read from the
		// "true" string stored in PlayerPrefs under the product id.
		_isBought = _collectionData.product == string.Empty || PlayerPrefs.GetString (_collectionData.product) == "true";
		
		SetButton ();
		SetNameText ();
		
		var  tr = GetComponent<RectTransform>();
		// Zero horizontal offsets stretch the row to its parent's width and keep its vertical
		// offsets.
		tr.offsetMin = new Vector2(0, tr.offsetMin.y);
		tr.offsetMax = new Vector2(0, tr.offsetMax.y);
	}
	
	public void SetImagePicture(Sprite sprite)
	{
		
		_icon.sprite = sprite;
	}
	
	private void DisableAllButtons()
	{
		_btnUpdate.SetActive (false);
		_btnBuy.SetActive (false);
		_btnPlayActice.SetActive (false);
		_btnPlayInactive.SetActive (false);
		_panelDownloading.SetVisible (false);
	}
	
	/// <summary>
	/// Priority is update, then buy, then play when the data is valid, else the inactive play
	/// button; at most one shows, and none when no data is set.
	/// </summary>
	private void SetButton()
	{
		DisableAllButtons ();

        if (_collectionData != null)
		{
			if(_collectionData.isUpdateRequired)
			{
				_btnUpdate.SetActive (true);
				return;
			}

            if (_collectionData.isBoughtRequired && !_collectionData.isBought)
            {
                _btnBuy.SetActive(true);
                // For example, a price of 2.99 shows "2.99$".
                _textPrice.text = _collectionData.price + "$";
                return;
            }
			
			if(_collectionData.isValid)
			{
				_btnPlayActice.SetActive(true);
				return;
			}
			
			_btnPlayInactive.SetActive(true);
		}
	}
	
	public void SetNameText()
	{
		if (_collectionData != null)
		{
			_nameLabel.text = _collectionData.Name;
		}
	}

	public void OnEnable()
	{
        if (_isDownloading)
            return;

		SetButton ();
		SetNameText ();
	}

	public void RefreshCollection()
	{
        _isDownloading = false;		
        SetButton ();
	}
}
