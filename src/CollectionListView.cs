/*
 * Builds a vertical list with one CollectionView row per collection whose large icon is already on
 * disk. Init takes a completion callback in p[0], then creates and places each row. For each row
 * it starts a coroutine that loads the icon file into a sprite. Every finished load bumps a shared
 * counter, and the callback fires when that counter equals the number of rows created, or at once
 * when there are no rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class CollectionListView : AbstractUIView
{
	[Space(20)][SerializeField] private CollectionView  _prefab;
	[SerializeField] private GameObject                 _content;
	[SerializeField] private GameObject                 _statusBarBG;
	[Space(10)] public float topOffset;
	public float containerOffset;
	[Space(10)] public float containerHeight;
	[SerializeField][Space(10)] private AbstractUIView  _giftView;

	private System.Action               _onCompleted;
	private int                         _amountDownloadingPictures;
	private AppModel                    _appModel;
	private List<CollectionView>        _collectionsView;

	public override void Init(object[] p)
	{
		var t = GetComponent<RectTransform> ();
		t.offsetMax = Vector2.zero;
		t.offsetMin = Vector2.zero;

		Destroy (_statusBarBG);

		_appModel = AppController.Instance.AppModel;
		var collections = _appModel.Collections.Values.ToList();
		_collectionsView = new List<CollectionView> ();
		_onCompleted = (System.Action)p [0];

		var cr = _content.GetComponent<RectTransform> ();
		// Height counts every collection, including ones skipped below, plus a fixed 140; for
		// example 3 collections at containerHeight 200 give 740.
		cr.sizeDelta = new Vector2(_content.GetComponent<RectTransform>().sizeDelta.x, containerHeight * collections.Count + (40 + 100));

		var  currentIndex = 0;
		foreach (var item in collections) 
		{
			var path = Application.persistentDataPath + "/collections/" + item.id + "/large_icon.jpg";
			if(!File.Exists(path))
			{
				// A collection without a cached icon gets no row and does not advance
				// currentIndex, so the rows stay packed with no gaps.
				continue;
			}
			else
			{
				path = "file:" + path;
				var container = Instantiate(_prefab);
				GetSpriteByUrl(path, sprite =>
				{
					container.SetImagePicture(sprite);
					// Loads finish only after Init returns, because each coroutine first yields on
					// the request, so the row list is complete when this check runs; the counter
					// reaches the row count on the last load.
					if(_amountDownloadingPictures == _collectionsView.Count)
					{
						if(_onCompleted != null)
						{
							_onCompleted();
						}
					}
				});

				container.SetNameText();
				container.Setup(item);
				_collectionsView.Add(container);

				var  t2 = container.transform;
				t2.SetParent(_content.transform);
				t2.localScale = Vector3.one;
				t2.localPosition = Vector3.zero;

				var  tr = container.GetComponent<RectTransform>();
				tr.offsetMin = new Vector2(0, tr.offsetMin.y);
				tr.offsetMax = new Vector2(0, tr.offsetMax.y);

				// Rows start at the content origin and move down by index times containerOffset
				// plus topOffset; with containerOffset 250 and topOffset 50, index 2 sits at y =
				// -550.
				t2.localPosition = container.transform.localPosition + Vector3.down * containerOffset * currentIndex + Vector3.down * topOffset; 
				currentIndex++;
			}
		}

		if(_collectionsView.Count == 0 && _onCompleted != null)
		{
			_onCompleted();
		}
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

    void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            if(!AppController.Instance.IsOtherWindowsOpened())
            Application.Quit();
        }
    }

    public void RefreshCollectionsView()
	{
		if(_collectionsView == null || _collectionsView.Count == 0)
			return;

		foreach (var view in _collectionsView) 
		{
            view.RefreshCollection();
		}
	}

	//EVENT METHODS
	public void OnGift()
	{
		_giftView.Show ();
	}

	//SERVICE METHODS
	private void GetSpriteByUrl(string url, System.Action<Sprite> onCompleted)
	{
		StartCoroutine (CreateSprite (url, onCompleted));
	}
	IEnumerator CreateSprite(string url, System.Action<Sprite> onCompleted)
	{
		WWW www = new WWW(url);
		
		yield return www;
		_amountDownloadingPictures++;
		
		Rect rectPicture = new Rect (0, 0, www.texture.width, www.texture.height);
		
		// The sprite covers the whole texture, with its pivot at the centre.
		Sprite picture = Sprite.Create (www.texture, rectPicture, Vector2.one * 0.5f);
        if (onCompleted != null)
            onCompleted(picture);
		
		www.Dispose ();
		www = null;
		Resources.UnloadUnusedAssets ();
		
		yield return null;
	}
}
