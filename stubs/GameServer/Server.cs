// Stand-in for the game's web server: answers the /RCGame/ paths that the scripts post to, with
// the fields and formats they send and parse, keeping everything in memory. Reached through the
// standard http_proxy setting, so the host names in the scripts stay as they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class GameServer
{
    class Score { public string name, replay; public float time; }
    class Level { public int id; public string title, creator, data; public int rating; }

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, int> analytics = new Dictionary<string, int>();
    readonly Dictionary<string, List<Score>> scores = new Dictionary<string, List<Score>>();
    readonly List<Level> levels = new List<Level>();
    readonly string codes;

    public GameServer(int port, string codesFile)
    {
        codes = string.Join(",", File.ReadAllLines(codesFile).Where(l => l.Trim().Length > 0).Select(l => l.Trim()));
        listener.Prefixes.Add("http://+:" + port + "/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        var server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "codes.txt"));
        server.Start();
        Console.WriteLine("Game server stand-in on port " + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                Handle(context);
            }
        }) { IsBackground = true }.Start();
    }

    void Handle(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
        string Field(string name) => form.TryGetValue(name, out string v) ? v : string.Empty;
        int status = 200;
        string answer;
        lock (this)
            answer = context.Request.Url.AbsolutePath switch
            {
                "/RCGame/Analytics.php" => Count(Field("Type"), Field("Device")),
                "/RCGame/Codes.php" => codes,
                "/RCGame/SubmitScore.php" => Submit(Field("Level"), Field("UserName"), Field("Score"), Field("Replay")),
                "/RCGame/GetScores.php" => Scores(Field("track"), Field("action"), Field("search")),
                "/RCGame/Vote.php" => Vote(Field("LevelID"), Field("Rating"), ref status),
                "/RCGame/UploadLevel.php" => Upload(Field("UserName"), Field("LevelName"), Field("LevelInfo")),
                "/RCGame/GetLevels.php" => List(Field("Sort"), Field("Search"), ref status),
                _ => Fail(404, "Not Found", ref status)
            };
        Console.WriteLine(context.Request.Url.AbsolutePath + " -> " + status);
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    static string Fail(int code, string message, ref int status) { status = code; return message; }

    string Count(string type, string device)
    {
        string key = type + " / " + device;
        analytics[key] = analytics.GetValueOrDefault(key) + 1;
        return analytics[key].ToString();
    }

    /// <summary>Keeps each player's fastest time on a track.</summary>
    string Submit(string track, string name, string score, string replay)
    {
        float time = float.Parse(score, System.Globalization.CultureInfo.InvariantCulture);
        if (!scores.TryGetValue(track, out var list)) scores[track] = list = new List<Score>();
        Score old = list.FirstOrDefault(s => s.name == name);
        if (old == null) list.Add(new Score { name = name, time = time, replay = replay });
        else if (time < old.time) { old.time = time; old.replay = replay; }
        return "Saved";
    }

    /// <summary>"name_score_replay" records joined by ':', fastest first; a single space when there are none.</summary>
    string Scores(string track, string action, string search)
    {
        IEnumerable<Score> list = scores.GetValueOrDefault(track) ?? new List<Score>();
        if (action == "Search") list = list.Where(s => s.name.Contains(search, StringComparison.OrdinalIgnoreCase));
        var records = list.OrderBy(s => s.time).Select(s => s.name + "_" + s.time.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_" + s.replay).ToList();
        return records.Count == 0 ? " " : string.Join(":", records);
    }

    string Vote(string id, string rating, ref int status)
    {
        Level level = levels.FirstOrDefault(l => l.id.ToString() == id);
        if (level == null) return Fail(404, "No such level", ref status);
        level.rating += int.Parse(rating);
        return level.rating.ToString();
    }

    string Upload(string name, string title, string data)
    {
        var level = new Level { id = levels.Count + 1, title = title, creator = name, data = data };
        levels.Add(level);
        return level.id.ToString();
    }

    /// <summary>"UID_title_creator_rating_data" records joined by ';', in the order the sort names.</summary>
    string List(string sort, string search, ref int status)
    {
        IEnumerable<Level> list;
        switch (sort)
        {
            case "Newest": list = levels.OrderByDescending(l => l.id); break;
            case "Oldest": list = levels.OrderBy(l => l.id); break;
            case "Top Rated": list = levels.OrderByDescending(l => l.rating).ThenByDescending(l => l.id); break;
            case "A-Z": list = levels.OrderBy(l => l.title, StringComparer.OrdinalIgnoreCase); break;
            case "Search": list = levels.Where(l => l.title.Contains(search, StringComparison.OrdinalIgnoreCase)).OrderByDescending(l => l.id); break;
            case "My Favorites":
                var ids = search.Split(',', StringSplitOptions.RemoveEmptyEntries);
                list = levels.Where(l => ids.Contains(l.id.ToString())); break;
            default: return Fail(400, "Unknown sort", ref status);
        }
        return string.Join(";", list.Select(l => l.id + "_" + l.title + "_" + l.creator + "_" + l.rating + "_" + l.data));
    }
}
