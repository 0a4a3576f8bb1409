// Stand-in for the game's server: an HTTP listener on 127.0.0.1 that answers every package id the
// client sends. It keeps what each player saved (levels, character stats) in memory and gives it
// back, serves the charity campaign, its image and the config from GameServer.json beside it, and
// accepts the report packages. A host starts it on a port of its choosing (0: a free one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public static class GameServer
{
    private class Player
    {
        public SortedSet<int> Types = new SortedSet<int> { 1 };
        public Dictionary<int, Dictionary<string, object>> Stats = new Dictionary<int, Dictionary<string, object>>();
        public SortedDictionary<int, Dictionary<string, object>> Levels = new SortedDictionary<int, Dictionary<string, object>>();
    }

    private static readonly string[] reports = { "AdsWatch", "AdsFailed", "Feedback", "SocialAction", "GooglePurchase", "ConfirmRefunds", "UserRace" };
    private static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    private static HttpListener listener;

    /// <summary>Every package received, as (id, data as JSON), in order.</summary>
    public static readonly List<KeyValuePair<string, string>> Received = new List<KeyValuePair<string, string>>();

    /// <summary>Raised with each package id and the JSON of the data answered.</summary>
    public static event Action<string, string> Answered = delegate { };

    public static string Address { get; private set; }

    public static string Start(int port)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Address = "http://127.0.0.1:" + port + "/";
        listener = new HttpListener();
        listener.Prefixes.Add(Address);
        listener.Start();
        Task.Run(Listen);
        return Address;
    }

    public static void Stop()
    {
        listener.Close();
        lock (players)
        {
            players.Clear();
            Received.Clear();
        }
    }

    private static async Task Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Handle(context);
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        JsonElement settings = Settings();
        byte[] body;
        if (context.Request.HttpMethod == "GET")
        {
            body = Convert.FromBase64String(settings.GetProperty("campaign").GetProperty("image").GetString());
            context.Response.ContentType = "image/png";
        }
        else
        {
            string text = new StreamReader(context.Request.InputStream).ReadToEnd();
            JsonElement request = JsonDocument.Parse(text).RootElement;
            string id = request.GetProperty("id").GetString();
            Dictionary<string, object> answer;
            lock (players)
            {
                Received.Add(new KeyValuePair<string, string>(id, request.GetProperty("data").GetRawText()));
                answer = Answer(id, request.GetProperty("data"), settings);
            }
            if (answer == null) context.Response.StatusCode = 404;
            string json = JsonSerializer.Serialize(answer ?? new Dictionary<string, object>());
            Answered(id, json);
            body = Encoding.UTF8.GetBytes("{\"id\":" + JsonSerializer.Serialize(id) + ",\"data\":" + json + "}");
            context.Response.ContentType = "application/json";
        }
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    private static JsonElement Settings()
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "GameServer.json"))).RootElement;
    }

    private static Dictionary<string, object> Answer(string id, JsonElement data, JsonElement settings)
    {
        Dictionary<string, object> answer = new Dictionary<string, object>();
        Player player = null;
        JsonElement social;
        if (data.TryGetProperty("social", out social))
        {
            if (!players.TryGetValue(social.GetString(), out player)) players[social.GetString()] = player = new Player();
        }
        switch (id)
        {
            case "GetCharacters":
                answer["types"] = player.Types;
                return answer;
            case "GetPlayerData":
                int type = data.GetProperty("type").GetInt32();
                Dictionary<string, object> stats;
                if (player.Stats.TryGetValue(type, out stats)) return stats;
                answer["type"] = type;
                answer["id"] = 0;
                answer["level"] = 1;
                answer["bees"] = 0;
                answer["points"] = 0;
                answer["last_level"] = 1;
                return answer;
            case "SetPlayerData":
                int savedType = data.GetProperty("type").GetInt32();
                player.Types.Add(savedType);
                player.Stats[savedType] = JsonSerializer.Deserialize<Dictionary<string, object>>(data.GetRawText());
                answer["type"] = savedType;
                return answer;
            case "GetSaves":
                answer["levels"] = player.Levels.Values;
                return answer;
            case "FinishLevel":
                Dictionary<string, object> level = JsonSerializer.Deserialize<Dictionary<string, object>>(data.GetRawText());
                level.Remove("social");
                player.Levels[data.GetProperty("level").GetInt32()] = level;
                answer["level"] = data.GetProperty("level").GetInt32();
                return answer;
            case "CharityCampaign":
                JsonElement campaign = settings.GetProperty("campaign");
                answer["full_text"] = campaign.GetProperty("full_text").GetString();
                answer["short_text"] = campaign.GetProperty("short_text").GetString();
                answer["src"] = campaign.GetProperty("src").GetString();
                answer["image"] = Address + "campaign.png";
                return answer;
            case "GetConfig":
                answer["config"] = settings.GetProperty("config").GetString();
                return answer;
            case "GetConfigVersion":
                answer["version"] = settings.GetProperty("configVersion").GetInt32();
                return answer;
            case "GetAdds":
                answer["country"] = data.GetProperty("country").GetString();
                return answer;
        }
        return Array.IndexOf(reports, id) >= 0 ? answer : null;
    }
}
