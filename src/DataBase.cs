/*
 * Base fields for the data records: id, version, and English and Russian descriptions, the latter
 * read by CollectionData.Description.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class DataBase
{
	[JsonProperty]
	public readonly int id;
	[JsonProperty]
	public readonly int version;
	[JsonProperty]
	protected string description_en;
	[JsonProperty]
	protected string description_ru;
}
