using BestHTTP;

/// <summary>
/// Hands a BestHTTP response on as an INetworkResponse; a request that could not be made has no
/// response, and then no text.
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
		get { return _response == null ? null : _response.DataAsText; }
	}
}
