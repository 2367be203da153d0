// Stand-in for BestHTTP: real HTTP through HttpClient, every request sent to the stand-in server (STANDIN_SERVER) with its host and path kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest : IDisposable
    {
        readonly Uri _uri;
        readonly HTTPMethods _method;
        readonly OnRequestFinishedDelegate _callback;
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        internal readonly CancellationTokenSource abort = new CancellationTokenSource();

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public HTTPRequestStates State { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            _uri = uri;
            _method = method;
            _callback = callback;
        }

        public void AddField(string name, string value) { _fields.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>The address the request goes to: STANDIN_SERVER (default http://127.0.0.1:8765) + /host/path.</summary>
        public static Uri Redirect(Uri uri)
        {
            string server = Environment.GetEnvironmentVariable("STANDIN_SERVER") ?? "http://127.0.0.1:8765";
            return new Uri(server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery);
        }

        /// <summary>Asynchronous: the callback runs later on the main loop; a request that can't be made ends in Error.</summary>
        public void Send()
        {
            State = HTTPRequestStates.Processing;
            if (_uri.Scheme != "http" && _uri.Scheme != "https")
            {
                EngineHost.Post(() => Finish(HTTPRequestStates.Error, null));
                return;
            }
            HTTPManager.Started(this);
            Task.Run(async () =>
            {
                var state = HTTPRequestStates.Error;
                HTTPResponse response = null;
                try
                {
                    using (var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = Timeout })
                    using (var message = new HttpRequestMessage(new HttpMethod(_method.ToString().ToUpperInvariant()), Redirect(_uri)))
                    {
                        if (_method == HTTPMethods.Post) message.Content = new FormUrlEncodedContent(_fields);
                        var reply = await client.SendAsync(message, abort.Token);
                        response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = await reply.Content.ReadAsByteArrayAsync() };
                        state = HTTPRequestStates.Finished;
                    }
                }
                catch (OperationCanceledException)
                {
                    state = abort.IsCancellationRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut;
                }
                catch (Exception) { }
                HTTPManager.Ended(this, () => Finish(state, response));
            });
        }

        internal void Finish(HTTPRequestStates state, HTTPResponse response)
        {
            State = state;
            _callback?.Invoke(this, response);
        }

        public void Dispose() { }
    }

    public static class HTTPManager
    {
        static readonly List<HTTPRequest> running = new List<HTTPRequest>();

        internal static void Started(HTTPRequest request)
        {
            lock (running) running.Add(request);
            Interlocked.Increment(ref Engine.busy);
        }

        internal static void Ended(HTTPRequest request, Action finish)
        {
            bool wasRunning;
            lock (running) wasRunning = running.Remove(request);
            if (wasRunning) EngineHost.Post(finish);
            Interlocked.Decrement(ref Engine.busy);
        }

        /// <summary>Every running request ends as Aborted, its callback on the main loop.</summary>
        public static void AbortAllRequests(bool allowCallbacks = true)
        {
            List<HTTPRequest> aborted;
            lock (running) { aborted = running.ToList(); running.Clear(); }
            foreach (var request in aborted)
            {
                request.abort.Cancel();
                EngineHost.Post(() => request.Finish(HTTPRequestStates.Aborted, null));
            }
        }
    }
}
