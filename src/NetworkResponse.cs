using BestHTTP;

/// <summary>
/// Hands a BestHTTP response on as an INetworkResponse.
/// </summary>
public class NetworkResponse : INetworkResponse
{
	private readonly HTTPResponse _response;

	public NetworkResponse(HTTPResponse response)
	{
		_response = response;
	}

	public string DataAsText
	{
		get { return _response.DataAsText; }
	}
}
