using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on a fresh save, with the server stand-in in this process.</summary>
static class Game
{
    static bool serverUp;
    public static StringWriter Output;

    public static void Start(Action<string> before = null)
    {
        if (!serverUp)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new GameServer(port, Path.Combine(AppContext.BaseDirectory, "codes.txt")).Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://localhost:" + port);
            serverUp = true;
        }
        Engine.Reset();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "rcgame-test-" + Guid.NewGuid().ToString("N"));
        Restart();
    }

    /// <summary>The device's culture writes decimals with a comma, until the next Start.</summary>
    public static void UseCommaDecimals() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");

    /// <summary>Quits and starts again on the same save.</summary>
    public static void Restart()
    {
        Engine.Reset();
        Engine.DataPath = Engine.DataPath;
        Output = new StringWriter();
        Console.SetOut(Output);
        Host.Start();
    }

    public static int Count(string text)
    {
        string all = Output.ToString();
        int n = 0;
        for (int i = all.IndexOf(text); i >= 0; i = all.IndexOf(text, i + 1)) n++;
        return n;
    }

    public static void Run(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
    }

    public static T Find<T>(string name) where T : Component => Engine.FindAny(name).GetComponent<T>();
    public static string Text(string name) => Find<Text>(name).text;
    public static int Int(string key) => PlayerPrefs.GetInt(key);
    public static string Str(string key) => PlayerPrefs.GetString(key);
    public static bool Shown(string name) => Engine.FindAny(name).activeInHierarchy;

    /// <summary>Builds a track in the editor: the finish where the editor opens at (-40, -40), a
    /// checkpoint with a booster on the piece at (-40, -30), and a wall at (-40, -50), saved under the title.</summary>
    public static void MakeTrack(string title)
    {
        Game.Run("click Edit", "click MyLevels", "click BuildLevel", "frames 30", "press PieceCenter", "click 4",
            "drag 1080 384 0 0", "press PieceCenter", "click 3",
            "drag 1080 696 0 0", "press CheckPointButton", "press ModRight", "press Save", "type " + title, "press SaveTitle", "scene 3", "click MyLevels");
    }

    public static string Unique() => "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
}
