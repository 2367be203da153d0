/*
 * Wraps BestHTTP requests, adding the api_token field from Config and a 120 s timeout to each.
 * SendRequest reports success only for a finished request with a success status, and raises
 * ServerUnavailable on a 502. SendRequestOnDownloadData writes the response body to path plus
 * objectName, creating the folder first. Both report a boolean outcome, which DataLoader counts to
 * join parallel downloads.
 */
using System;
using System.IO;
using BestHTTP;
using UnityEngine;

public class NetworkService : INetworkService
{
    private float _connectTimeout = 120f;

    public Action ServerUnavailable { get; set; }

    public NetworkService()
    {
    }

    #region Public API
    public void SendRequest(string url, Action<bool, INetworkResponse> onComplete)
    {
        var request = new HTTPRequest(new Uri(url), (req, resp) =>
        {
            bool result = false;
            if (req.State == HTTPRequestStates.Finished)
            {
                if (resp.IsSuccess)
                {
                    result = true;
                }
                else if (resp.StatusCode == 502)
                {
                    OnServerUnavailable();
                }
            }
            if (onComplete != null)
                onComplete(result, new NetworkResponse(resp));
        });

        request.AddField("api_token", Config.API_TOKEN);
        request.Timeout = TimeSpan.FromSeconds(_connectTimeout);

        request.Send();
    }

   

    public void SendRequestOnDownloadData(string url, string path, string objectName, Action<bool> onCompleted)
    {
        var request = new HTTPRequest(new Uri(url), (req, resp) =>
        {
            bool result = false;
            // Any outcome other than a finished success leaves result false, including errors and
            // timeouts.
            if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                File.WriteAllBytes(path + objectName, resp.Data);
                result = true;
            }
            else if (req.State == HTTPRequestStates.Error || req.State == HTTPRequestStates.TimedOut)
            {
                result = false;
            }

            // The request is disposed and unused assets are unloaded after every file, before the
            // callback runs, so a batch of parallel downloads unloads once per file.
            req.Dispose();

            Resources.UnloadUnusedAssets();

            if (onCompleted != null)
                onCompleted(result);
        });

        request.AddField("api_token", Config.API_TOKEN);
        request.Timeout = TimeSpan.FromSeconds(_connectTimeout);

        request.Send();
    }
    #endregion

    #region Event Handlers
    private void OnServerUnavailable()
    {
        if (ServerUnavailable != null)
            ServerUnavailable();
    }
    #endregion
}
