// Stand-in for the content, admin and backend servers: GET serves files from a content folder laid out by host and path; POST to .../create appends the posted fields as one JSON line to a record file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

public class StandInServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    readonly string _content, _record;

    /// <summary>Listens on url (loopback) and answers at once.</summary>
    public StandInServer(string url, string contentFolder, string recordFile)
    {
        _content = Path.GetFullPath(contentFolder);
        _record = Path.GetFullPath(recordFile);
        _listener.Prefixes.Add(url.TrimEnd('/') + "/");
        _listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception e) { Console.Error.WriteLine(e); context.Response.StatusCode = 500; }
            context.Response.Close();
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        if (request.HttpMethod == "POST" && path.EndsWith("/create"))
        {
            string body = new StreamReader(request.InputStream).ReadToEnd();
            var fields = new Dictionary<string, string> { ["path"] = path };
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                fields[WebUtility.UrlDecode(pair[0])] = WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : "");
            lock (this) File.AppendAllText(_record, JsonSerializer.Serialize(fields) + Environment.NewLine);
            Console.WriteLine("server: recorded " + path);
            return;
        }
        string file = Path.Combine(_content, path.TrimStart('/'));
        if (request.HttpMethod != "GET" || !File.Exists(file))
        {
            context.Response.StatusCode = 404;
            return;
        }
        byte[] data = File.ReadAllBytes(file);
        context.Response.OutputStream.Write(data, 0, data.Length);
    }

    public void Dispose()
    {
        _listener.Stop();
        _listener.Close();
    }

    /// <summary>Arguments: content folder (stubs/content) and record file (server-record.txt); the address comes from STANDIN_SERVER.</summary>
    static void Main(string[] args)
    {
        string url = Environment.GetEnvironmentVariable("STANDIN_SERVER") ?? "http://127.0.0.1:8765";
        using (new StandInServer(url, args.Length > 0 ? args[0] : "stubs/content", args.Length > 1 ? args[1] : "server-record.txt"))
        {
            Console.WriteLine("Stand-in server on " + url);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
