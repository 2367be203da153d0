/// <summary>
/// URL templates for the content server, filled with string.Format. In the templates used here, {0}
/// is the application id, {1} the item kind such as collections or effects, and {2} the item id.
/// GetBundle instead takes the effect id as {1} and a platform suffix, appended after assets, as
/// {2}.
/// </summary>
public class NetworkRequests
{
	public const string GetJsonData = "https://content-server.example/api/v1/applications/{0}.json";

	public const string GetSmallIcon = "https://content-server.example/applications/{0}/{1}/{2}/small_icon.jpg";
	public const string GetLargeIcon = "https://content-server.example/applications/{0}/{1}/{2}/large_icon.jpg";
	public const string GetMediumIcon = "https://content-server.example/applications/{0}/{1}/{2}/medium_icon.jpg";
	public const string GetAdvertisingIcon = "https://content-server.example/applications/{0}/{1}/{2}/image1.jpg";

	public const string GetPageForPrinting = "https://content-server.example/applications/{0}/{1}/{2}/page_for_printing";

	public const string GetDataXml = "https://content-server.example/applications/{0}/{1}/{2}/xml";
	public const string GetDataDat = "https://content-server.example/applications/{0}/{1}/{2}/dat";
	public const string GetBundle = "https://content-server.example/applications/{0}/effects/{1}/assets{2}";

	public const string GetServerStatus = "https://content-server.example/applications/{0}/technical_works.json";
}
