using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The typed commands, one a line: tap NAME, type NAME TEXT, toggle NAME, key escape, touch NAME,
/// swipe NAME DX, track NAME found|lost, wait SECONDS, screen, quit. NAME is an active object's
/// name or the end of its path (Settings/Back); NAME#2 is the second such object.
/// </summary>
public static class Commands
{
    /// <summary>Runs one command; answers the seconds to wait before the next.</summary>
    public static float Run(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return 0;
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "tap": Find(argument).GetComponent<Button>().onClick.Invoke(); break;
            case "type": Find(argument).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
            case "toggle": var toggle = Find(argument).GetComponent<Toggle>(); toggle.isOn = !toggle.isOn; break;
            case "key": if (argument == "escape") EngineHost.PressKey(KeyCode.Escape); break;
            case "touch": Touch(Find(argument), 0); break;
            case "swipe": Touch(Find(argument), float.Parse(words[2], CultureInfo.InvariantCulture)); break;
            case "track":
                Find(argument).GetComponent<TrackableBehaviour>().SetStatus(words[2] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                break;
            case "wait": return float.Parse(argument, CultureInfo.InvariantCulture);
            case "screen": Console.Write(ScreenText()); break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command: " + line);
        }
        return 0;
    }

    static void Touch(GameObject target, float dx)
    {
        var start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        EngineHost.SetPointer(start);
        EngineHost.SendMessage(target, "OnMouseDown");
        EngineHost.SetPointer(start + new Vector3(dx, 0, 0));
        EngineHost.SendMessage(target, "OnMouseUp");
    }

    /// <summary>The active objects, depth first, with their paths.</summary>
    public static IEnumerable<(string path, GameObject node)> ActiveObjects()
    {
        var stack = new Stack<(string, Transform)>(SceneManager.GetActiveScene().GetRootGameObjects().Reverse().Select(g => (g.name, g.transform)));
        while (stack.Count > 0)
        {
            var (path, node) = stack.Pop();
            if (!node.gameObject.activeSelf) continue;
            yield return (path, node.gameObject);
            for (int i = node.childCount - 1; i >= 0; i--) stack.Push((path + "/" + node.GetChild(i).name, node.GetChild(i)));
        }
    }

    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), index = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 1;
        if (hash > 0) name = name.Substring(0, hash);
        return ActiveObjects().Where(o => o.path == name || o.path.EndsWith("/" + name)).Select(o => o.node).Skip(index - 1).FirstOrDefault()
            ?? throw new ArgumentException("no active object " + name);
    }

    /// <summary>Each active object's name with its text, input, toggle, image and renderer state, one a line.</summary>
    public static string ScreenText()
    {
        var screen = new StringBuilder();
        foreach (var (path, node) in ActiveObjects())
        {
            var shown = new List<string>();
            foreach (var component in node.GetComponents<Component>())
                switch (component)
                {
                    case Text text when text.enabled: shown.Add("\"" + text.text + "\"" + Alpha(text)); break;
                    case InputField field: shown.Add("[" + field.text + "]"); break;
                    case Toggle toggle: shown.Add(toggle.isOn ? "(on)" : "(off)"); break;
                    case Image image when image.enabled:
                        shown.Add((image.sprite ? "image " + image.sprite.name : image.fillAmount < 1 ? "fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "image") + Alpha(image));
                        break;
                    case Renderer renderer: shown.Add(renderer.enabled ? "shown" : "hidden"); break;
                }
            screen.Append(new string(' ', 2 * path.Count(c => c == '/'))).Append(node.name);
            screen.AppendLine(shown.Count > 0 ? ": " + string.Join(" ", shown) : "");
        }
        return screen.ToString();
    }

    static string Alpha(Graphic graphic)
    {
        return graphic.color.a < 1 ? " alpha " + graphic.color.a.ToString("0.00", CultureInfo.InvariantCulture) : "";
    }
}

public static class Program
{
    /// <summary>Runs frames in real time and one command per frame until quit or the end of input.</summary>
    public static void Main()
    {
        EngineHost.LoadFirstScene(SceneBuilder.Build);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, resume = 0;
        while (!EngineHost.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Frame((float)(now - last));
            last = now;
            if (now >= resume)
            {
                if (lines.TryTake(out var command))
                {
                    try { resume = now + Commands.Run(command); }
                    catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
                }
                else if (lines.IsCompleted) break;
            }
            Thread.Sleep(15);
        }
    }
}
