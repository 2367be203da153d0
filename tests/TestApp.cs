using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app as the example's scene builder joins it, on an emptied persistent folder, against the
/// stand-in server over a fresh copy of the sample content; time runs in fixed frames.
/// </summary>
public sealed class TestApp : IDisposable
{
    const float Step = 0.1f;
    /// <summary>
    /// Found once per test run by walking up from the build output folder until the folder holding
    /// ArApp.slnx is reached.
    /// </summary>
    static readonly string Root = FindRoot();
    /// <summary>
    /// Every test shares this fixed folder and the constructor deletes it, which is why the
    /// assembly attribute turns off parallel test runs.
    /// </summary>
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "arapp-tests");
    public static readonly string Data = Path.Combine(Temp, "data");
    public readonly string Content = Path.Combine(Temp, "content");
    readonly string _recordFile = Path.Combine(Temp, "record.txt");
    readonly StringWriter _output = new StringWriter();
    readonly TextWriter _console = Console.Out;
    readonly string _address;
    StandInServer _server;

    [ModuleInitializer]
    internal static void UseTestFolder()
    {
        // A module initializer runs before any other code in this assembly, so the engine already
        // sees the test folder when it first reads its persistent data path.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Data);
    }

    public TestApp()
    {
        EngineHost.Reset();
        // Wiping the folder removes the persistent data and the request record left by the
        // previous test.
        if (Directory.Exists(Temp)) Directory.Delete(Temp, true);
        Directory.CreateDirectory(Data);
        // The sample tree is copied with its relative paths kept, so tests can change or delete
        // served files without touching the originals.
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "stubs", "content"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(Content, Path.GetRelativePath(Path.Combine(Root, "stubs", "content"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Binding to port 0 makes the OS pick a free port; the listener is stopped again so
        // StandInServer can bind that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        _address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        Environment.SetEnvironmentVariable("STANDIN_SERVER", _address);
        // The synchronized wrapper lets background threads write to the captured output without
        // mixing writes.
        Console.SetOut(TextWriter.Synchronized(_output));
        StartServer();
    }

    static string FindRoot()
    {
        var folder = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "ArApp.slnx"))) folder = Path.GetDirectoryName(folder);
        return folder;
    }

    public string ContentFile(string path) { return Path.Combine(Content, "content-server.example", "applications", "5", path); }
    public void StartServer() { _server = new StandInServer(_address, Content, _recordFile); }
    public void StopServer() { _server?.Dispose(); _server = null; }

    /// <summary>Starts the app; with waitForList, runs until the collection list shows.</summary>
    public void Launch(bool waitForList = true)
    {
        EngineHost.LoadFirstScene(SceneBuilder.Build);
        // The list must be shown and the loader gone, so a list still under the loader does not
        // count as ready.
        if (waitForList) Until(() => Has("CollectionView(Clone)") && !Has("LoaderView"));
    }

    /// <summary>A new run of the app on the same persistent folder.</summary>
    public void Restart(bool waitForList = true)
    {
        EngineHost.Reset();
        Launch(waitForList);
    }

    public void Run(params string[] commands)
    {
        // Each command returns how many seconds to let it play out, and one extra step is added on
        // top.
        foreach (var command in commands) Frames(Commands.Run(command) + Step);
    }

    public void Frames(float seconds)
    {
        for (float time = 0; time < seconds; time += Step) Frame();
    }

    public void Until(Func<bool> condition, float seconds = 30)
    {
        // The condition is checked before every frame, so the loop ends early; the default of 30
        // seconds is about 300 frames.
        for (float time = 0; time < seconds && !condition(); time += Step) Frame();
        Assert.True(condition(), "timed out; screen:\n" + Screen);
    }

    static void Frame()
    {
        // Waiting for background work first keeps each frame's outcome from depending on thread
        // timing.
        if (EngineHost.Busy) EngineHost.WaitForBackground(2000);
        EngineHost.Frame(Step);
    }

    public string Screen { get { return Commands.ScreenText(); } }
    public string Output { get { return _output.ToString(); } }
    /// <summary>
    /// If the server never recorded a request, this gives an empty array.
    /// </summary>
    public string[] Record { get { return File.Exists(_recordFile) ? File.ReadAllLines(_recordFile) : new string[0]; } }
    /// <summary>
    /// Matches a full path or a last path segment; "LoaderView" matches "Canvas/LoaderView" but not
    /// "Canvas/MyLoaderView".
    /// </summary>
    public bool Has(string name) { return Commands.ActiveObjects().Any(o => o.path == name || o.path.EndsWith("/" + name)); }
    public string Text(string name) { return Commands.Find(name).GetComponent<Text>().text; }

    /// <summary>The buttons a collection row shows, by its place in the list.</summary>
    public string Buttons(int row)
    {
        // Row numbers start at 1, as DownloadFree uses 1 for the first row.
        var view = Commands.Find("Content/CollectionView(Clone)#" + row).transform;
        // Gives the names of active child buttons in child order, joined by commas, such as
        // "Download" or "Play".
        return string.Join(",", Enumerable.Range(0, view.childCount).Select(view.GetChild)
            .Where(c => c.gameObject.activeSelf && c.GetComponent<Button>() != null).Select(c => c.name));
    }

    /// <summary>Downloads the free collection (the first row) and waits for its Play button.</summary>
    public void DownloadFree()
    {
        Run("tap Download");
        Until(() => Buttons(1) == "Play");
    }

    public void Dispose()
    {
        // The server is stopped before the console is restored, and the engine is reset last so
        // the next test starts clean.
        StopServer();
        Console.SetOut(_console);
        EngineHost.Reset();
    }
}
