using System;

/// <summary>
/// What DataLoader needs of the network: plain requests, downloads to a file and the
/// server-unavailable callback.
/// </summary>
public interface INetworkService
{
	Action ServerUnavailable { get; set; }

	void SendRequest(string url, Action<bool, INetworkResponse> onComplete);

	void SendRequestOnDownloadData(string url, string path, string objectName, Action<bool> onCompleted);
}
