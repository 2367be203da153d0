/*
 * Holds app-wide constants, including storage paths under Application.persistentDataPath.
 * ConfigData groups the effect, collection and commercial lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Config 
{
	public static readonly int APP_ID = 5;
	/// <summary>
	/// Compared by exact string equality in CollectionData.isUpdateRequired.
	/// </summary>
	public static readonly string APP_VERSION = "1.0";
	public static readonly string API_TOKEN = "YOUR_API_TOKEN";
	public static readonly string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";
	public static readonly string APP_PATH        = Application.persistentDataPath;
	/// <summary>
	/// Each path is built once, when Config is first used.
	/// </summary>
	public static readonly string ASSETS_PATH      = Application.persistentDataPath + "/assets";
	public static readonly string COLLECTIONS_PATH = Application.persistentDataPath + "/collections";
	public static readonly string EFFECTS_PATH     = Application.persistentDataPath + "/effects";

}

[Serializable]
public class ConfigData {
	public List<EffectData> effects;

	public List<CollectionData> collections;

	public List<CommercialData> commercials;
}
