/*
 * Describes one collection loaded from JSON, picking its name and description by the current
 * language and deriving update and purchase state from the app version and PlayerPrefs.
 */
using UnityEngine;
using System;

[Serializable]
public class CollectionData : DataBase 
{
	/// <summary>
	/// JsonProperty lets the serializer fill these private fields, which are read only through
	/// Name.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	private string name_en;
	[Newtonsoft.Json.JsonProperty]
	private string name_ru;

	public string product;
	public int sort_index;
	public float price;
	public bool printable;

	public bool isValid;

	public string app_version;

	public string Name {
        get {
            switch (Language.CurrentLanguage()) {
            case LanguageCode.EN:
                return name_en;
            case LanguageCode.RU:
                return name_ru;
            // Ukrainian falls back to the Russian text, and any other language gets English.
            case LanguageCode.UK:
                return name_ru;
            default:
                return name_en;
            }
        }
        private set { }
    }

	public string Description {
        get {
            switch (Language.CurrentLanguage()) {
            case LanguageCode.EN:
                return description_en;
            case LanguageCode.RU:
                return description_ru;
            case LanguageCode.UK:
                return description_ru;
            default:
                return description_en;
            }
        }
        private set { }
    }
	/// <summary>
	/// Any mismatch counts, not only an older version: with APP_VERSION "1.0", both "1.1" and "0.9"
	/// give true.
	/// </summary>
	public bool isUpdateRequired {
        get {
            return app_version != Config.APP_VERSION;
        }
    }

	public bool isBoughtRequired {
        get {
            return !product.IsNullOrEmpty();
        }
    }
	/// <summary>
	/// Ownership is only the presence of a PlayerPrefs key named after product, whatever value it
	/// holds.
	/// </summary>
	public bool isBought {
        get {
            return PlayerPrefs.HasKey(product);
        }
    }
}
