/*
 * One commercial entry, with English and Russian titles, listed in ConfigData.
 */
using System;

[Serializable]
public class CommercialData : DataBase
{
	public string collection_id;
	public string title_en;
	public string title_ru;
	public string url;
	public string price;
}
