// Stand-in for the game's server (GameConstants.SERVER_ADDR), listening on 127.0.0.1 only. It takes
// the commands Telemetry posts (form field "encoded", read with the game's own SPlayerPrefs.decrypt),
// keeps the game-over records and nicknames, and answers "top" with the JsonClasses.LeaderBoard the
// game reads, built from the records sent to it, encrypted back the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        class Run
        {
            public string UUID;
            public string Hero;
            public int Floor;
            public int Score;
            public string Sword;
            public string Helmet;
            public int TimeZone;
            public DateTime Time;
        }

        static readonly string[] Heroes = { "", "Climber", "Ninja", "Builder" };
        readonly HttpListener listener = new HttpListener();
        readonly List<Run> runs = new List<Run>();
        readonly Dictionary<string, string> names = new Dictionary<string, string>();
        readonly Dictionary<string, int> timeZones = new Dictionary<string, int>();

        /// <summary>Every command received, in order, with its decrypted body.</summary>
        public readonly List<KeyValuePair<string, string>> Commands = new List<KeyValuePair<string, string>>();

        /// <summary>Told of each command as it comes (the command and its decrypted body).</summary>
        public Action<string, string> Received;

        public string Address { get; private set; }

        /// <summary>Starts listening on 127.0.0.1:<paramref name="port"/> (0 picks a free port); returns the game's SERVER_ADDR.</summary>
        public string Start(int port)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/api/";
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
            return Address;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer = "";
                try
                {
                    string command = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string encoded = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p[0] == "encoded").Select(p => WebUtility.UrlDecode(p[1])).FirstOrDefault();
                    string json = SPlayerPrefs.decrypt(encoded);
                    lock (Commands)
                        answer = Handle(command, json);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    answer = e.Message;
                }
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Handle(string command, string json)
        {
            Commands.Add(new KeyValuePair<string, string>(command, json));
            Received?.Invoke(command, json);
            JObject o = JObject.Parse(json);
            string uuid = (string)o["UUID"];
            if (o["TimeZone"] != null)
                timeZones[uuid] = (int)o["TimeZone"];
            switch (command)
            {
                case "setnickname":
                    names[uuid] = (string)o["NickName"];
                    return "ok";
                case "game-over":
                    Dictionary<string, string> stats = o["gameAchievements"].ToDictionary(a => (string)a["ID"], a => (string)a["Count"]);
                    runs.Add(new Run
                    {
                        UUID = uuid,
                        Hero = (string)o["PlayerID"],
                        Floor = int.Parse(stats["Floor"]),
                        Score = int.Parse(stats["Score"]),
                        Sword = stats["Sword"],
                        Helmet = stats["Helmet"],
                        TimeZone = (int)o["TimeZone"],
                        Time = DateTime.ParseExact((string)o["DateTime"], "yyyy-MM-dd h:mm tt", CultureInfo.InvariantCulture)
                    });
                    return "ok";
                case "top":
                    return SPlayerPrefs.encrypt(Top(o));
                default:
                    return "ok";
            }
        }

        /// <summary>The best run of each player for the hero, region and time asked, best floor first; the player's own
        /// records are PlayerRecCount of them, from the one above the player's run.</summary>
        string Top(JObject ask)
        {
            string uuid = (string)ask["UUID"];
            if (ask["Name"] != null && (string)ask["Name"] != "")
                names[uuid] = (string)ask["Name"];
            string hero = Heroes[(int)ask["PlayerID"]];
            int region = (int)ask["Region"], time = (int)ask["Time"];
            DateTime since = time == 3 ? DateTime.UtcNow.AddDays(-7) : time == 2 ? DateTime.UtcNow.AddMonths(-1) : DateTime.MinValue;
            int zone;
            timeZones.TryGetValue(uuid, out zone);
            List<Run> best = runs.Where(r => r.Hero == hero && r.Time >= since && (region == 1 || r.TimeZone == zone))
                .GroupBy(r => r.UUID)
                .Select(g => g.OrderByDescending(r => r.Floor).ThenByDescending(r => r.Score).First())
                .OrderByDescending(r => r.Floor).ThenByDescending(r => r.Score).ToList();
            int mine = best.FindIndex(r => r.UUID == uuid);
            int topCount = (int)ask["TopRecCount"], around = (int)ask["PlayerRecCount"];
            JArray top = new JArray(best.Take(topCount).Select((r, i) => Record(r, i, uuid)));
            JArray player = new JArray();
            if (mine >= 0)
            {
                int from = Math.Max(0, Math.Min(mine - 1, best.Count - around));
                player = new JArray(best.Skip(from).Take(around).Select((r, i) => Record(r, from + i, uuid)));
            }
            return new JObject { ["TopRecords"] = top, ["PlayerRecords"] = player }.ToString(Newtonsoft.Json.Formatting.None);
        }

        JObject Record(Run r, int index, string uuid)
        {
            string name;
            names.TryGetValue(r.UUID, out name);
            return new JObject
            {
                ["Pos"] = index + 1,
                ["NickName"] = name ?? "",
                ["Floor"] = r.Floor,
                ["Score"] = r.Score,
                ["Player"] = r.UUID == uuid ? 1 : 0,
                ["Sword"] = r.Sword,
                ["Helmet"] = r.Helmet
            };
        }
    }
}
