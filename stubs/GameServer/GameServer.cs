// Stand-in for the game's HTTP server (the endpoints that the scripts in src/ call): in memory, seeded from
// players.txt, bound to 127.0.0.1 only. It routes on the part of the path after "/game/", reads
// form-urlencoded fields and ignores serverPassword. Every reply is computed from the request and
// the state: players, chat rooms, achievements, queue and match sessions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public sealed class GameServer : IDisposable
{
    public sealed class Character
    {
        public int Lvl = 1;
        public int[] S = { 1, 1, 1, 1 };
    }

    public sealed class PlayerRecord
    {
        public string ID, Name, PlayCharacter, State = "null", Party = "null", SID = "null", FirstLogin = "NO";
        public int Lvl, Crystal, Gold, ChargeCount, Victory, Loss, Killed;
        public float EXP;
        public bool Cheating;
        public readonly Dictionary<string, Character> Characters = new Dictionary<string, Character>();
        public readonly Dictionary<string, string> Missions = new Dictionary<string, string>();

        public Character Playing => Characters.TryGetValue(PlayCharacter, out Character c) ? c : Characters[PlayCharacter] = new Character();

        /// <summary>ATK as the client computes it.</summary>
        public float ATK => Lvl + Victory + Killed + Playing.Lvl * Playing.Lvl + 2838;
    }

    public sealed class Member
    {
        public PlayerRecord Player;
        public string State = "Alive", Doing = "Idle", Target = "null";
        public float HP, px, py, pz, rx, ry, rz;
        public int Kills;
    }

    public sealed class Session
    {
        public string SID, Place, State = "Waiting";
        public readonly List<Member> Members = new List<Member>();
    }

    public static readonly string[] Missions = { "Kill1", "Kill10", "Kill100", "Kill1000", "Victory1", "Victory5", "Victory25", "Victory250", "Power10", "Power50", "Power500", "Power1500", "Link1" };
    public const int CurrencyLimit = 1299999;

    public readonly List<PlayerRecord> Players = new List<PlayerRecord>();
    public readonly List<Session> Sessions = new List<Session>();
    public readonly Dictionary<string, List<string>> Rooms = new Dictionary<string, List<string>>();
    readonly object gate = new object();
    HttpListener listener;

    public GameServer(string playersFile)
    {
        foreach (string line in File.ReadAllLines(playersFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
        {
            Dictionary<string, string> v = line.Split(',').Select(p => p.Split(':', 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            var player = new PlayerRecord
            {
                ID = v["ID"], Name = v["Name"], PlayCharacter = v["PlayCharacter"], Party = v["Party"], FirstLogin = v["FirstLogin"],
                Lvl = int.Parse(v["Lvl"]), EXP = Number(v["EXP"]), Crystal = int.Parse(v["Crystal"]), Gold = int.Parse(v["Gold"]),
                ChargeCount = int.Parse(v["ChargeCount"]), Victory = int.Parse(v["Victory"]), Loss = int.Parse(v["Loss"]), Killed = int.Parse(v["Killed"]),
            };
            foreach (string owned in v["Characters"].Split('|'))
            {
                int[] levels = owned.Split(' ').Skip(1).Select(int.Parse).ToArray();
                player.Characters[owned.Split(' ')[0]] = new Character { Lvl = levels[0], S = levels.Skip(1).ToArray() };
            }
            foreach (string mission in Missions) player.Missions[mission] = "Available";
            Players.Add(player);
        }
    }

    public static int Main(string[] args)
    {
        int port = 8080;
        string players = Path.Combine(AppContext.BaseDirectory, "players.txt");
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--players") players = args[i + 1];
        }
        using var server = new GameServer(players);
        server.Start(port);
        Console.WriteLine("game server stand-in on http://127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public void Dispose() => listener?.Close();

    void Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    void Serve(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        Dictionary<string, string> form = body.Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .GroupBy(p => WebUtility.UrlDecode(p[0]))
            .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.Last().Length > 1 ? g.Last()[1] : ""));
        string path = context.Request.Url.AbsolutePath;
        int at = path.IndexOf("/game/", StringComparison.Ordinal);
        string reply = null;
        if (at >= 0)
        {
            lock (gate) reply = Handle(path.Substring(at + "/game/".Length), form);
        }
        context.Response.StatusCode = reply == null ? 404 : 200;
        byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "Not Found");
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Text(float f) => f.ToString(CultureInfo.InvariantCulture);

    PlayerRecord ByName(string name) => Players.FirstOrDefault(p => p.Name == name);

    PlayerRecord ById(string id) => Players.FirstOrDefault(p => p.ID == id);

    Session SessionOf(string sid) => Sessions.FirstOrDefault(s => s.SID == sid);

    /// <summary>The reply to one request, or null for an unknown path.</summary>
    public string Handle(string route, Dictionary<string, string> f)
    {
        string Field(string key) => f.TryGetValue(key, out string v) ? v : "null";
        PlayerRecord player;
        Session session;
        switch (route)
        {
            case "Sys/PlayerData.php":
                player = Field("ID") != "null" ? ById(Field("ID")) : ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                Character c = player.Playing;
                return "data is : ID:" + player.ID + ",Name:" + player.Name + ",PlayCharacter:" + player.PlayCharacter + ",State:" + player.State
                    + ",Party:" + player.Party + ",SID:" + player.SID + ",Lvl:" + player.Lvl + ",CharacterLvl:" + c.Lvl + ",EXP:" + Text(player.EXP)
                    + ",S0:" + c.S[0] + ",S1:" + c.S[1] + ",S2:" + c.S[2] + ",S3:" + c.S[3] + ",Crystal:" + player.Crystal + ",Gold:" + player.Gold
                    + ",ChargeCount:" + player.ChargeCount + ",Victory:" + player.Victory + ",Loss:" + player.Loss + ",Killed:" + player.Killed
                    + ",FirstLogin:" + player.FirstLogin;

            case "OutGame/LoginSystem/Player/State.php":
                player = ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                player.State = Field("State");
                return "done";

            case "Sys/Player/State.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                player.State = Field("State");
                return "done";

            case "OutGame/LoginSystem/Player/FirstLogin.php":
                player = ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                player.FirstLogin = "NO";
                if (!player.Characters.ContainsKey("YoRHa")) player.Characters["YoRHa"] = new Character();
                return "done";

            case "Sys/Hack.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                player.Cheating = true;
                player.Crystal = Math.Min(player.Crystal, CurrencyLimit);
                player.Gold = Math.Min(player.Gold, CurrencyLimit);
                return "done";

            case "Sys/GetRewardAds.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                int adCrystal = 0, adGold = 0;
                if (Field("Reward") == "YES")
                {
                    adCrystal = int.Parse(Field("AdsRewardCrystal"));
                    adGold = int.Parse(Field("AdsRewardGold"));
                    player.Crystal += adCrystal;
                    player.Gold += adGold;
                }
                return "done Crystal:" + adCrystal + ",Gold:" + adGold;

            case "Sys/UpLevel.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                while (player.Lvl < 255 && player.EXP >= (player.Lvl + 1) * 1000) player.Lvl++;
                return "done";

            case "OutGame/CharacterInfo/data.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                Character info = player.Characters.TryGetValue(Field("Name"), out Character owned) ? owned : new Character();
                return "data is : Lvl:" + info.Lvl + ",S0:" + info.S[0] + ",S1:" + info.S[1] + ",S2:" + info.S[2] + ",S3:" + info.S[3];

            case "OutGame/CharacterInfo/UpLevel.php":
                player = ById(Field("ID"));
                if (player == null || !player.Characters.ContainsKey(Field("Name"))) return "error , try again";
                int goldPrice = int.Parse(Field("GoldPrice")), crystalPrice = int.Parse(Field("CrystalPrice"));
                if (player.Gold < goldPrice || player.Crystal < crystalPrice) return "Currency is not enough";
                player.Gold -= goldPrice;
                player.Crystal -= crystalPrice;
                player.Characters[Field("Name")].Lvl++;
                return "Upgraded";

            case "OutGame/CharacterInfo/UpSkills.php":
                player = ById(Field("ID"));
                int skill = "S0 S1 S2 S3".Split(' ').ToList().IndexOf(Field("Skill"));
                if (player == null || skill < 0 || !player.Characters.ContainsKey(Field("Name"))) return "error , try again";
                int price = int.Parse(Field("Price"));
                bool crystal = Field("Coin") == "Crystal";
                if ((crystal ? player.Crystal : player.Gold) < price) return "Currency is not enough";
                if (crystal) player.Crystal -= price;
                else player.Gold -= price;
                player.Characters[Field("Name")].S[skill]++;
                return "Upgraded";

            case "OutGame/Achievements/data.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                return string.Join(",", player.Missions.Select(m => m.Key + ":" + m.Value));

            case "OutGame/Achievements/CompletedMission.php":
                player = ById(Field("ID"));
                if (player == null || !player.Missions.ContainsKey(Field("Name"))) return "error , try again";
                if (player.Missions[Field("Name")] == "Available") player.Missions[Field("Name")] = "Receipt";
                return "done";

            case "OutGame/Achievements/ReceiptReward.php":
                player = ById(Field("ID"));
                if (player == null || !player.Missions.TryGetValue(Field("Name"), out string state) || state != "Receipt") return "error , try again";
                player.Missions[Field("Name")] = "Completed";
                player.Gold += int.Parse(Field("Gold"));
                player.Crystal += int.Parse(Field("Crystal"));
                return "done";

            case "OutGame/Chat/Send.php":
                if (!Rooms.ContainsKey(Field("ID"))) Rooms[Field("ID")] = new List<string>();
                Rooms[Field("ID")].Add("Sender:" + Field("Sender") + ",Messege:" + Field("Messege").Replace(",", " ").Replace(";", " ")
                    + ",PlayCharacter:" + Field("PlayCharacter") + ",VIP:" + Field("VIP"));
                return "done";

            case "OutGame/Chat/Sync.php":
                return Rooms.TryGetValue(Field("ID"), out List<string> room) && room.Count > 0 ? "data is : " + string.Join(";", room) : "";

            case "OutGame/Chat/Delete.php":
                Rooms.Clear();
                return "done";

            case "OutGame/Party/Members.php":
                return string.Join(";", Players.Where(p => p.Party != "null" && p.Party == Field("ID")).Select(p => "PlayerID:" + p.ID + ",Name:" + p.Name));

            case "OutGame/Play/SoloJoin.php":
                player = ById(Field("ID"));
                if (player == null) return "Player Not Exist";
                Join(new[] { player }, Field("RandomSID"), Field("Place"));
                return "done";

            case "OutGame/Play/PartyJoin.php":
                var members = f.Keys.Where(k => k.StartsWith("ID") && Field(k) != "null").Select(k => ById(Field(k))).ToList();
                if (members.Count == 0 || members.Any(m => m == null || !m.State.StartsWith("Online") || m.SID != "null")) return "The party is not ready";
                Join(members, Field("RandomSID"), Field("Place"));
                return "done";

            case "OutGame/Play/Sync.php":
                session = SessionOf(Field("ID"));
                if (session == null) return "Session Not Exist";
                return "data is : Players:" + session.Members.Count + ",State:" + session.State;

            case "OutGame/Play/Playing.php":
                session = SessionOf(Field("SID"));
                if (session == null) return "Session Not Exist";
                if (session.State == "Waiting")
                {
                    session.State = "Playing";
                    foreach (Member m in session.Members)
                    {
                        m.State = "Alive";
                        m.HP = m.Player.ATK * 20;
                    }
                }
                return "done";

            case "OutGame/Play/Out.php":
                session = SessionOf(Field("SID"));
                player = ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                if (session != null && session.State == "Waiting")
                {
                    session.Members.RemoveAll(m => m.Player == player);
                    if (session.Members.Count == 0) Sessions.Remove(session);
                    player.SID = "null";
                }
                return "done";

            case "InGame/Sync.php":
                session = SessionOf(Field("SID"));
                if (session == null) return "Session Not Exist";
                Member sender = session.Members.FirstOrDefault(m => m.Player.Name == Field("Name"));
                if (sender != null)
                {
                    sender.Doing = Field("Doing");
                    sender.Target = Field("Target");
                    sender.px = Number(Field("px")); sender.py = Number(Field("py")); sender.pz = Number(Field("pz"));
                    sender.rx = Number(Field("rx")); sender.ry = Number(Field("ry")); sender.rz = Number(Field("rz"));
                }
                var reply = new StringBuilder("data is : ");
                foreach (Member m in session.Members)
                {
                    float atk = m.Player.ATK;
                    int[] s = m.Player.Playing.S;
                    reply.Append("Name:" + m.Player.Name + ",PlayCharacter:" + m.Player.PlayCharacter + ",Party:" + m.Player.Party + ",State:" + m.State
                        + ",HP:" + Text(m.HP) + ",ATK:" + Text(atk) + ",DEF:" + Text(atk / 3) + ",S0:" + s[0] + ",S1:" + s[1] + ",S2:" + s[2] + ",S3:" + s[3]
                        + ",Doing:" + m.Doing + ",Target:" + m.Target + ",px:" + Text(m.px) + ",py:" + Text(m.py) + ",pz:" + Text(m.pz)
                        + ",rx:" + Text(m.rx) + ",ry:" + Text(m.ry) + ",rz:" + Text(m.rz) + ",Killed:" + m.Kills + ";");
                }
                return reply.ToString();

            case "InGame/MinusHP.php":
                session = SessionOf(Field("SID"));
                Member attacker = session?.Members.FirstOrDefault(m => m.Player.Name == Field("Name"));
                Member target = session?.Members.FirstOrDefault(m => m.Player.Name == Field("Target"));
                if (attacker == null || target == null) return "error , try again";
                if (target.State == "Dead") return "done";
                target.HP -= Number(Field("ATK"));
                if (target.HP > 0) return "done";
                target.HP = 0;
                target.State = "Dead";
                attacker.Kills++;
                return "done Killed Name:" + target.Player.Name;

            case "InGame/PlusHP.php":
                session = SessionOf(Field("SID"));
                Member healed = session?.Members.FirstOrDefault(m => m.Player.Name == Field("Name"));
                if (healed == null) return "error , try again";
                if (healed.State != "Dead") healed.HP = Math.Min(healed.HP + 10000, Number(Field("FullHP")));
                return "done";

            case "InGame/State.php":
                session = SessionOf(Field("SID"));
                Member away = session?.Members.FirstOrDefault(m => m.Player.Name == Field("Name"));
                if (away == null) return "error , try again";
                if (away.State != "Dead") away.State = Field("State");
                return "done";

            case "InGame/Out.php":
                player = ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                session = SessionOf(Field("SID"));
                Member leaving = session?.Members.FirstOrDefault(m => m.Player == player);
                if (leaving != null)
                {
                    // the entry stays, so the others' indexes into the list keep their meaning
                    leaving.State = "Dead";
                    leaving.HP = 0;
                    if (session.Members.All(m => m.Player.SID != session.SID || m.Player == player)) Sessions.Remove(session);
                }
                player.SID = "null";
                return "out";

            case "InGame/Reward.php":
                player = ByName(Field("Name"));
                if (player == null) return "Player Not Exist";
                player.EXP += Number(Field("EXP"));
                player.Gold += (int)Number(Field("Gold"));
                player.Crystal += (int)Number(Field("Crystal"));
                if (Field("State") == "Victory") player.Victory++;
                else player.Loss++;
                if (f.ContainsKey("Killed")) player.Killed += (int)Number(Field("Killed"));
                else player.Killed += SessionOf(player.SID)?.Members.FirstOrDefault(m => m.Player == player)?.Kills ?? 0;
                return "done";
        }
        return null;
    }

    void Join(IEnumerable<PlayerRecord> joining, string randomSID, string place)
    {
        Session session = Sessions.FirstOrDefault(s => s.State == "Waiting" && s.Place == place);
        if (session == null) Sessions.Add(session = new Session { SID = randomSID, Place = place });
        foreach (PlayerRecord p in joining)
        {
            if (session.Members.Any(m => m.Player == p)) continue;
            session.Members.Add(new Member { Player = p, HP = p.ATK * 20 });
            p.SID = session.SID;
        }
    }
}
