/*
 * Keeps the on-device copy of the application's content in step with the server. Initialize
 * subscribes to the AR controller. Once that controller reports it is initialized, a server status
 * check decides whether to load the remote config and the cached local config in parallel. Only
 * after both loads have reported does the flow compare them, delete stale collection folders,
 * download new or changed collection icons, fill the app model and verify the files on disk.
 * Results surface through the public Action fields. DownloadAssets and DownloadEffectAssets fetch
 * per-effect files on demand, and Release undoes Initialize's subscriptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

using Newtonsoft.Json;
using SampleClasses;

public class DataLoader
{
	/// <summary>
	/// {0} is filled with Config.APP_ID. After each successful fetch the remote config is written
	/// to _pathLocalConfig.
	/// </summary>
	private string _pathGlobalConfig = "https://content-server.example/applications/{0}.json";
	private string _pathLocalConfig = Application.persistentDataPath + "/config.json";
	/// <summary>
	/// Root under which collections/&lt;collectionId&gt;/&lt;effectId&gt; folders hold the
	/// downloaded files.
	/// </summary>
	private string _pathLocalData = Application.persistentDataPath;

	/// <summary>
	/// Raised with true once icons for every queued collection are on disk, or at once when none
	/// were queued. Initialize also hooks this loader's own handler here.
	/// </summary>
	public Action<bool> LocalDataUpdated;
	public Action<float> DataDownloading;
	public Action UpdatingFinished;
	/// <summary>
	/// The subscriber is handed the action to run next, such as reloading the scene or re-verifying
	/// a collection.
	/// </summary>
	public Action<Action> DownloadingAborted;
	public Action ServerUnavailable;

	/// <summary>
	/// Private join point, fired only when both configs have reported (see OnConfigsLoaded).
	/// </summary>
	private Action ConfigsLoaded;
	private INetworkService _networkService;

	/// <summary>
	/// Set when the respective config load has reported, whether or not it succeeded. Both must be
	/// true before ConfigsLoaded fires.
	/// </summary>
	private bool _isGlobalDownloaded;
	private bool _isLocalDownloaded;
	private bool _isLocalDataUpdated;

	/// <summary>
	/// _collectionsRemoval lists local collections whose folders get deleted. _collectionsUpdate
	/// lists collections whose icons get downloaded.
	/// </summary>
	private List<DataBase> _collectionsRemoval = new List<DataBase>();
	private List<DataBase> _collectionsUpdate = new List<DataBase>();

	private ConfigData _localConfig;
	private ConfigData _globalConfig;
	/// <summary>
	/// The config the model is filled from: the remote one when it loaded, otherwise the local
	/// cache.
	/// </summary>
	private ConfigData _currentConfig;

	private AppModel _appModel;
	private VuforiaController _vuforiaController;

	public void Initialize()
	{
		ConfigsLoaded += DataLoader_ConfigsLoaded;
		LocalDataUpdated += DataLoader_DataUpdated;
		_appModel = AppController.Instance.AppModel;

		_networkService = new NetworkService();
		// Delegates are immutable, so this copies only the handlers subscribed so far. Subscribe
		// to ServerUnavailable before calling Initialize if 502 responses should reach them.
		_networkService.ServerUnavailable = ServerUnavailable;

		_vuforiaController = AppController.Instance.VuforiaController;
		// The whole update flow starts from this event. Nothing is loaded until the AR layer
		// initializes.
		_vuforiaController.VuforiaInitialized += VuforiaController_VuforiaInitialized;
	}

	public void Release()
	{
		ConfigsLoaded -= DataLoader_ConfigsLoaded;
		LocalDataUpdated -= DataLoader_DataUpdated;

		_vuforiaController.VuforiaInitialized -= VuforiaController_VuforiaInitialized;
		_vuforiaController = null;

		_appModel = null;
		_networkService = null;

		_localConfig = null;
		_globalConfig = null;
	}


	/// <summary>
	/// Downloads every not-yet-downloaded effect of a collection in parallel. It reports 1/n
	/// progress per success and calls onCompleted after all n succeed. For example, 4 effects give
	/// 0.25 per callback and completion on the fourth.
	/// </summary>
	public void DownloadAssets(CollectionData collection, Action onCompleted, Action<float> onUpdate)
	{
		List<EffectData> effects = _appModel.Effects.Values.Where(x => x.collection_id == collection.id && x.isDownloaded == false).ToList();

		// With no pending effects one synthetic success completes the download.
		int maxCallBacks = Math.Max(effects.Count, 1);
		int currentCallBacks = 0;

		float amountProgressByEffect = 1f / maxCallBacks;

		// One callback is shared by all effect downloads. A failure raises DownloadingAborted with
		// a re-verify action and is not counted, so onCompleted is not reached in that run.
		Action<bool> onEffectAssetsDownloaded = delegate (bool result)
		{
			if (result == false)
			{
				OnDownloadingAborted(delegate
				{
					VerificationEffect(collection);
				});

				return;
			}

			currentCallBacks++;

			if (onUpdate != null)
				onUpdate(amountProgressByEffect);

			if (currentCallBacks != maxCallBacks)
				return;

			// Verifies the model's instance of the collection, so isValid is set on the object the
			// model holds.
			VerificationEffect(_appModel.Collections[collection.id]);

			if (onCompleted != null)
				onCompleted();
		};

		foreach (var effect in effects)
		{
			DownloadEffectAssets(effect, onEffectAssetsDownloaded);
		}

		// Without this synthetic success an empty list would never call onCompleted.
		if (effects.Count == 0)
			onEffectAssetsDownloaded(true);
	}


	#region Private API
	/// <summary>
	/// Loads the json data.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="onSuccess">On success.</param>
	private void LoadJsonData(string url, Action<bool, ConfigData> onSuccess)
	{
		// Stays null on failure, so callers receive (false, null).
		ConfigData data = null;

		_networkService.SendRequest(url,
			(isSuccess, response) =>
		{
			if (isSuccess)
				data = JsonConvert.DeserializeObject<ConfigData>(response.DataAsText);

			if (onSuccess != null)
				onSuccess(isSuccess, data);
		});
	}
	#endregion

	#region Private Methods
	private void DownloadConfigs()
	{

		// Both loads start back to back. Each callback sets its flag and tries the join.
		string url = string.Format(_pathGlobalConfig, Config.APP_ID);
		LoadJsonData(url,
				(isSuccess, data) =>
				{
					_globalConfig = data;
					_isGlobalDownloaded = true;
					OnConfigsLoaded();
				});

		// An existing cache is read synchronously here, before the remote request's callback has
		// run.
		if (File.Exists(_pathLocalConfig))
		{
			string dataAsJson = File.ReadAllText(_pathLocalConfig);
			_localConfig = JsonConvert.DeserializeObject<ConfigData>(dataAsJson);
			_isLocalDownloaded = true;
			OnConfigsLoaded();
		}
		else
		{
			LoadJsonData(_pathLocalConfig,
				(isSuccess, data) =>
				{
					_localConfig = data;
					_isLocalDownloaded = true;
					OnConfigsLoaded();
				});
		}
	}

	private void OnConfigsLoaded()
	{
		// Join point: whichever load reports last triggers the rest of the flow.
		if (_isLocalDownloaded == false || _isGlobalDownloaded == false)
			return;

		if (ConfigsLoaded != null)
			ConfigsLoaded();
	}

	private void OnLocalDataUpdated(bool isLocalDataUpdated)
	{
		if (LocalDataUpdated != null)
			LocalDataUpdated(isLocalDataUpdated);
	}

	private void OnUpdatingFinished()
	{
		if (UpdatingFinished != null)
			UpdatingFinished();
	}

	private void OnLocalDataUpdating(float progress)
	{
		if (DataDownloading != null)
			DataDownloading(progress);
	}

	private void OnDownloadingAborted(Action onAborted)
	{
		if (DownloadingAborted != null)
			DownloadingAborted(onAborted);
	}

	private void OnServerUnavailable()
	{
		if (ServerUnavailable != null)
			ServerUnavailable();
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// Order matters. UpdateLocalConfig sets _currentConfig and overwrites the cache file.
	/// CompareConfigs fills the removal and update lists, and UpdateLocalData acts on them.
	/// _localConfig still holds the old cached values in memory, so the comparison sees the
	/// previous versions.
	/// </summary>
	private void DataLoader_ConfigsLoaded()
	{
		UpdateLocalConfig();
		CompareConfigs();
		UpdateLocalData();
	}

	private void DataLoader_DataUpdated(bool isLocalDataUpdated)
	{
		// Null only when both loads failed. CompareConfigs has already raised the abort in that
		// case.
		if (_currentConfig == null)
			return;

		SetDataToModel();

		VerificationData();
	}


	private void DataLoader_ServerUnavailable()
	{
		OnServerUnavailable();
	}
	#endregion

	#region Methods
	private void UpdateLocalConfig()
	{
		// A failed remote fetch leaves the previous cache file and _currentConfig untouched.
		if (_globalConfig == null)
			return;

		_currentConfig = _globalConfig;

		string dataAsJson = JsonConvert.SerializeObject(_globalConfig);
		if (!string.IsNullOrEmpty(dataAsJson))
		{
			File.WriteAllText(_pathLocalConfig, dataAsJson);
		}
	}

	/// <summary>
	/// Four cases. With neither config, it aborts with a scene reload. With only the local config,
	/// it uses that and downloads nothing. With only the remote config, it queues every remote
	/// collection. With both, it diffs them per collection.
	/// </summary>
	private void CompareConfigs()
	{
		if (_localConfig == null && _globalConfig == null)
		{
			OnDownloadingAborted(delegate { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
			return;
		}

		if (_localConfig != null && _globalConfig == null)
		{
			_currentConfig = _localConfig;
			return;
		}

		if (_localConfig == null && _globalConfig != null)
		{
			// Relies on UpdateLocalConfig having already set _currentConfig to the remote config.
			_collectionsUpdate = new List<DataBase>(_currentConfig.collections.ToArray());
			return;
		}

		CompareData(_localConfig.collections.ToArray(), _globalConfig.collections.ToArray());
	}

	/// <summary>
	/// Starts by assuming every local collection is removed and every remote one is new, then
	/// strikes out matches. Changed collections stay in the removal list, so their folder is wiped
	/// and then fetched again. Example: local {1 v1, 2 v1} and remote {2 v2, 3 v1} give removal {1,
	/// 2} and update {2, 3}.
	/// </summary>
	private void CompareData(DataBase[] localArray, DataBase[] globalArray)
	{
		this._collectionsRemoval = new List<DataBase>(localArray);

		List<DataBase> collectionsAdd = new List<DataBase>(globalArray);

		for (int i = 0, globalCount = globalArray.Length; i < globalCount; i++)
		{
			DataBase globalItem = globalArray[i];

			for (int j = 0, localCount = localArray.Length; j < localCount; j++)
			{
				DataBase localItem = localArray[j];
				if (globalItem.id == localItem.id)
				{

					// Removal by reference works because globalItem comes from the same array the
					// list was copied from.
					collectionsAdd.Remove(globalItem);

					// A missing icon counts as outdated even when the versions match.
					if (!File.Exists(_pathLocalData + "/collections/" + localItem.id + "/large_icon.jpg"))
					{
						_collectionsUpdate.Add(localItem);
						break;
					}
					if (globalItem.version != localItem.version)
					{
						_collectionsUpdate.Add(localItem);
						break;
					}

					// Only unchanged collections with an icon on disk survive the removal pass.
					_collectionsRemoval.Remove(localItem);

					break;
				}
			}
		}

		// Remote-only collections are queued after the changed ones.
		this._collectionsUpdate.AddRange(collectionsAdd);
	}

	private void UpdateLocalData()
	{
		int amountDataToUpdate = _collectionsUpdate.Count;

		int currentAmountUpdated = 0;

		string pathPrefix = "/collections/";

		_isLocalDataUpdated = false;

		// Deletion runs before any download, so a re-downloaded collection starts from an empty
		// folder.
		foreach (var item in _collectionsRemoval)
		{
			string collectionPath = _pathLocalData + pathPrefix + item.id;

			if (Directory.Exists(collectionPath))
				Directory.Delete(collectionPath, true);
		}

		// With nothing to download, success is reported immediately and synchronously.
		if (_collectionsUpdate.Count == 0)
		{
			_isLocalDataUpdated = true;

			OnLocalDataUpdated(_isLocalDataUpdated);
            return;
        }

		foreach (var item in _collectionsUpdate)
		{
			// All icon downloads start at once. Completions are counted, not ordered.
			DownloadCollectionAssets(item.id,
			   delegate (bool isSuccess)
			 {
				 if (!isSuccess)
				 {
					 OnDownloadingAborted(delegate { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
					 return;
				 }

				 currentAmountUpdated++;

				 if (DataDownloading != null)
					 DataDownloading((float)currentAmountUpdated / amountDataToUpdate);

				 if (currentAmountUpdated == amountDataToUpdate)
					 _isLocalDataUpdated = true;

				 if (!_isLocalDataUpdated)
					 return;

				 OnLocalDataUpdated(_isLocalDataUpdated);
			 });
		}
	}

	/// <summary>
	/// Every collection in the config needs its folder with large_icon.jpg, and a folder lacking it
	/// is deleted. Collections that pass also get their effects checked. Any failure aborts with a
	/// scene reload; otherwise UpdatingFinished fires.
	/// </summary>
	private void VerificationData()
	{
		bool result = true;

		foreach (var item in _currentConfig.collections)
		{
			string collectionPath = _pathLocalData + "/collections/" + item.id;
			string xmlName = "/large_icon.jpg";

			if (!IsFolderValid(collectionPath, xmlName, true))
			{
				result = false;
				continue;
			}

			VerificationEffect(item);
		}


		if (!result)
		{
			OnDownloadingAborted(delegate { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
			return;
		}

		OnUpdatingFinished();
	}

	/// <summary>
	/// Returns true only when the folder exists and contains fileName. A folder that exists without
	/// the file is deleted recursively when deleteFolder is set. A missing folder just returns
	/// false.
	/// </summary>
	private bool IsFolderValid(string path, string fileName, bool deleteFolder)
	{
		if (Directory.Exists(path))
		{
			if (!File.Exists(path + fileName))
			{
				if (deleteFolder)
					Directory.Delete(path, true);

				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Marks each effect of the collection as downloaded only if its folder holds dataset0.dat and
	/// dataset0.xml and, for effects without a parent, the assets/assets bundle. Any miss clears
	/// the collection's isValid. A failed check deletes the effect folder, so the later checks for
	/// that effect fail too.
	/// </summary>
	private void VerificationEffect(CollectionData collection)
	{
		List<EffectData> effects = _appModel.Effects.Values.Where(x => x.collection_id == collection.id).ToList();

		string collectionPath = _pathLocalData + "/collections/" + collection.id;

		collection.isValid = true;

		foreach (var effect in effects)
		{
			string effectPath = collectionPath + "/" + effect.id;

			effect.isDownloaded = true;

			if (!IsFolderValid(effectPath, "/dataset0.dat", true))
			{
				collection.isValid = false;
				effect.isDownloaded = false;
			}

			if (!IsFolderValid(effectPath, "/dataset0.xml", true))
			{
				collection.isValid = false;
				effect.isDownloaded = false;
			}

			// Child effects skip the bundle check, matching DownloadEffectAssets, which fetches no
			// bundle for them.
			if (string.IsNullOrEmpty(effect.parent) && !IsFolderValid(effectPath, "/assets/assets", true))
			{
				collection.isValid = false;
				effect.isDownloaded = false;
			}
		}
	}

	private void SetDataToModel()
	{
		_appModel.SetCollectionsData(_currentConfig.collections);
		_appModel.SetEffectsData(_currentConfig.effects);
	}

	/// <summary>
	/// Completes after three callbacks: xml, dat and either the bundle or a synthetic success for
	/// child effects; a failure of any of them fails the effect.
	/// </summary>
	public void DownloadEffectAssets(EffectData effect, Action<bool> onCompleted)
	{
		string url;
		string path = _pathLocalData + "/collections/" + effect.collection_id + "/" + effect.id;

		int maxCallback = 3;
		int currentAmount = 0;
		bool allSucceeded = true;

		Action<bool> OnComplete = delegate (bool result)
		{
			currentAmount++;
			// The &= keeps one failure sticky across the remaining callbacks.
			allSucceeded &= result;
			if (maxCallback == currentAmount)
				if (onCompleted != null)
					onCompleted(allSucceeded);
		};

		url = string.Format(NetworkRequests.GetDataXml, Config.APP_ID, "effects", effect.id);
		GetDataXml(url, path, OnComplete);

		url = string.Format(NetworkRequests.GetDataDat, Config.APP_ID, "effects", effect.id);
		GetDataDat(url, path, OnComplete);

		if (!string.IsNullOrEmpty(effect.parent))
		{

			// Runs synchronously, so for child effects completion waits only on the two network
			// callbacks.
			if (OnComplete != null)
				OnComplete(true);

			return;
		}
		url = string.Format(NetworkRequests.GetBundle, Config.APP_ID, effect.id, GetBundleType());

		// The bundle is saved as a file named assets inside an assets folder, which
		// VerificationEffect checks as assets/assets.
		path += "/assets";

		GetBundle(url, path, OnComplete);
	}

	public void DownloadCollectionAssets(int id, Action<bool> onComplete)
	{
		string url = string.Format(NetworkRequests.GetLargeIcon, Config.APP_ID, "collections", id);
		// Resolves to the same folder as _pathLocalData/collections/<id>.
		string path = Application.persistentDataPath + "/collections/" + id;

		GetLargeIcon(url, path, onComplete);
	}

	private void GetLargeIcon(string url, string path, Action<bool> onCompleted)
	{
		_networkService.SendRequestOnDownloadData(url, path, "/large_icon.jpg", onCompleted);
	}

	private void GetDataXml(string url, string path, Action<bool> onCompleted)
	{
		_networkService.SendRequestOnDownloadData(url, path, "/dataset0.xml", onCompleted);
	}

	private void GetDataDat(string url, string path, Action<bool> onCompleted)
	{
		_networkService.SendRequestOnDownloadData(url, path, "/dataset0.dat", onCompleted);
	}

	private void GetBundle(string url, string path, Action<bool> onCompleted)
	{
		_networkService.SendRequestOnDownloadData(url, path, "/assets", onCompleted);
	}

	private string GetBundleType()
	{
		// Fills {2} of the bundle URL, so every bundle request uses this suffix.
		return "_android";
	}
	#endregion


	#region EventHandler
	private void VuforiaController_VuforiaInitialized()
	{
		GetServerStatus();
	}
	#endregion

	#region Server Methods
	/// <summary>
	/// A true status in the response is treated as the server being unavailable and stops the flow.
	/// A false status or a failed request both go on to DownloadConfigs, so an offline start still
	/// reaches the local cache.
	/// </summary>
	private void GetServerStatus()
	{
		string url = string.Format(NetworkRequests.GetServerStatus, Config.APP_ID);

		_networkService.SendRequest(url,
			delegate (bool isSuccess, INetworkResponse response)
			{
				bool result = false;
				if (isSuccess)
				{
					ResponceServerStatus serverStatus = JsonConvert.DeserializeObject<ResponceServerStatus>(response.DataAsText);
					result = serverStatus.status;
				}

				if (result)
				{
					OnServerUnavailable();
				}
				else
				{
					DownloadConfigs();
				}
			});
	}
	#endregion
}
