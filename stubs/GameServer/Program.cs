// Stand-in for the game's server: answers CorutineInstance's requests over HTTP on 127.0.0.1, state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // dotnet run --project stubs/GameServer -- --port N [--data DIR] [--build N] [--store URL]
        public static int Main(string[] args)
        {
            int port = 0, build = 0;
            string dataDir = Path.Combine("src", "Resources", "json"), store = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataDir = args[i + 1];
                else if (args[i] == "--build")
                    build = int.Parse(args[i + 1]);
                else if (args[i] == "--store")
                    store = args[i + 1];
            }
            if (port <= 0)
            {
                Console.WriteLine("usage: GameServer --port N [--data DIR] [--build N] [--store URL]");
                return 1;
            }
            Server.Start(port, dataDir, build, store);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/, tables from " + Path.GetFullPath(dataDir));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    public class Server : IDisposable
    {
        static readonly string[] Tables = { "item", "string", "dialogue", "stage", "mission", "effects" };
        const int MessagesShown = 20;
        const int RanksShown = 50;

        class Account
        {
            public int Uid;
            public string Pwd = string.Empty;
            public JsonObject Save;
            public int LoginDays;
            public DateTime LastLoginDay;
        }

        readonly HttpListener listener = new HttpListener();
        readonly string dataDir, store;
        readonly int build;
        readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
        readonly List<string> messages = new List<string>();
        readonly Random random = new Random();

        Server(int port, string dataDir, int build, string store)
        {
            this.dataDir = dataDir;
            this.build = build;
            this.store = store;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        // build: the newest Android build reported (0: none); store: the store link for every language.
        public static Server Start(int port, string dataDir, int build = 0, string store = null)
        {
            Server server = new Server(port, dataDir, build, store);
            server.listener.Start();
            Thread thread = new Thread(server.Listen);
            thread.IsBackground = true;
            thread.Start();
            return server;
        }

        public void Dispose()
        {
            listener.Close();
        }

        // One request at a time, so the state needs no locks.
        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            byte[] reply;
            int status = 200;
            try
            {
                reply = Handle(context.Request);
                if (reply == null)
                {
                    status = 404;
                    reply = Encoding.UTF8.GetBytes("Not Found");
                }
            }
            catch (Exception e)
            {
                status = 500;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            // A listener closed meanwhile has disposed the response; that failure is dropped here.
            try
            {
                response.StatusCode = status;
                response.KeepAlive = false; // a kept connection the listener drops when idle can fail the game's next POST
                response.ContentLength64 = reply.Length;
                response.OutputStream.Write(reply, 0, reply.Length);
                response.Close();
            }
            catch (Exception)
            {
                // the game went away
            }
        }

        byte[] Handle(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            NameValueCollection query = request.QueryString;
            int uid;
            int.TryParse(query["uid"], out uid);
            Account account;
            accounts.TryGetValue(uid, out account);

            if (path.StartsWith("Datas/") && path.EndsWith(".bytes") && Tables.Contains(path.Substring(6, path.Length - 12)))
                return File.ReadAllBytes(Path.Combine(dataDir, path.Substring(6)));

            string text;
            switch (path)
            {
                case "UpdateInfo": text = UpdateInfo(); break;
                case "Insert": text = Insert(uid, ReadSave(request)).Uid.ToString(); break;
                case "Inherit": text = Inherit(uid, query["pwd"] ?? string.Empty, ReadSave(request)); break;
                case "GetInherit": text = GetInherit(query["id"], query["pwd"]); break;
                case "ChangePwd": text = ChangePwd(account, query["old"], query["new"]); break;
                case "DailyCheck": text = DailyCheck(account); break;
                case "SendMessage": text = SendMessage(account, query["msg"]); break;
                case "GetMessage": text = string.Concat(messages.Skip(Math.Max(0, messages.Count - MessagesShown)).Select(m => m + "#")); break;
                case "GetRank": text = Rank(uid); break;
                case "SpeedHack":
                    Console.WriteLine("Speed hack reported by UID " + uid + (account != null ? " (" + (string)account.Save["PlayerName"] + ")" : string.Empty));
                    text = "1";
                    break;
                default: return null;
            }
            return Encoding.UTF8.GetBytes(text);
        }

        // Each table's version is its file's time, so a rebuilt table is downloaded again.
        string UpdateInfo()
        {
            JsonArray datas = new JsonArray();
            foreach (string table in Tables)
            {
                DateTime written = File.GetLastWriteTimeUtc(Path.Combine(dataDir, table + ".bytes"));
                datas.Add(new JsonObject { ["FileName"] = table, ["VersionNum"] = (int)new DateTimeOffset(written).ToUnixTimeSeconds() });
            }
            JsonObject info = new JsonObject { ["UseServerData"] = true, ["Datas"] = datas, ["Android_Build_Version"] = build };
            foreach (string zone in new[] { "", "_Jp", "_En", "_Cn", "_Kn" }) info["Android_Url" + zone] = store;
            return info.ToJsonString();
        }

        static JsonObject ReadSave(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JsonNode.Parse(reader.ReadToEnd()).AsObject();
        }

        // Registers the player (a new 10-digit UID when uid is 0 or unknown) or updates the stored save.
        Account Insert(int uid, JsonObject save)
        {
            Account account;
            if (!accounts.TryGetValue(uid, out account))
            {
                account = new Account();
                do account.Uid = random.Next(1000000000, int.MaxValue); while (accounts.ContainsKey(account.Uid));
                accounts.Add(account.Uid, account);
            }
            account.Save = save;
            return account;
        }

        // Upload for account transfer: "uid,pwd" (a new 6-digit password the first time), "2" for a wrong password.
        string Inherit(int uid, string pwd, JsonObject save)
        {
            Account account;
            if (accounts.TryGetValue(uid, out account) && account.Pwd != string.Empty && account.Pwd != pwd)
                return "2";
            account = Insert(uid, save);
            if (account.Pwd == string.Empty)
                account.Pwd = random.Next(100000, 1000000).ToString();
            return account.Uid + "," + account.Pwd;
        }

        // "1" unknown UID, "2" wrong password, else the stored save with its UID and password.
        string GetInherit(string id, string pwd)
        {
            int uid;
            Account account;
            if (!int.TryParse(id, out uid) || !accounts.TryGetValue(uid, out account))
                return "1";
            if (account.Pwd == string.Empty || account.Pwd != pwd)
                return "2";
            JsonObject save = account.Save.DeepClone().AsObject();
            save["UID"] = account.Uid;
            save["Pwd"] = account.Pwd;
            return save.ToJsonString();
        }

        // "1" unknown account, "3" wrong old password, else the new password.
        static string ChangePwd(Account account, string oldPwd, string newPwd)
        {
            if (account == null || account.Pwd == string.Empty)
                return "1";
            if (account.Pwd != oldPwd)
                return "3";
            account.Pwd = newPwd;
            return newPwd;
        }

        // Days the player has logged in, one more on each new day of the server's local date.
        static string DailyCheck(Account account)
        {
            if (account == null)
                return "-1";
            if (account.LastLoginDay != DateTime.Today)
            {
                account.LastLoginDay = DateTime.Today;
                account.LoginDays++;
            }
            return account.LoginDays.ToString();
        }

        // "1" stored, "7" empty message, "8" unknown account.
        string SendMessage(Account account, string msg)
        {
            if (account == null)
                return "8";
            if (string.IsNullOrEmpty(msg))
                return "7";
            messages.Add(((string)account.Save["PlayerName"] + ": " + msg).Replace('#', '＃')); // '#' ends a message in GetMessage's reply
            return "1";
        }

        // The richest players first (then by level), as RankingInfo JSON; "7" when nobody has uploaded.
        string Rank(int selfUid)
        {
            if (accounts.Count == 0)
                return "7";
            List<JsonObject> ranks = accounts.Values.Select(a => RankingData(a)).OrderByDescending(r => (int)r["Money"]).ThenByDescending(r => (int)r["Lv"]).ToList();
            int selfRank = ranks.FindIndex(r => (int)r["Uid"] == selfUid) + 1;
            JsonArray list = new JsonArray(ranks.Take(RanksShown).ToArray());
            return new JsonObject { ["RankList"] = list, ["SelfUid"] = selfUid, ["SelfRank"] = selfRank }.ToJsonString();
        }

        static JsonObject RankingData(Account account)
        {
            JsonObject save = account.Save;
            return new JsonObject
            {
                ["Uid"] = account.Uid,
                ["Name"] = (string)save["PlayerName"],
                ["Money"] = (int)save["Money"],
                ["Lv"] = (int)save["Lv"],
                ["EquipClaw"] = ItemId(save, "Equip_Calw"),
                ["EquipHead_Up"] = ItemId(save, "Equip_Head"),
                ["EquipHead_Down"] = ItemId(save, "Equip_Head_Mid"),
                ["EquipHead_Cloth"] = ItemId(save, "Equip_Cloth"),
                ["Tag_id"] = (int)save["Tag_id"],
                ["Face_id"] = (int)save["Face_id"],
            };
        }

        // The equipment fields hold an item's uid in the pack; the ranking shows the item's id (0 when none).
        static int ItemId(JsonObject save, string equipField)
        {
            int itemUid = (int)save[equipField];
            JsonNode item = save["ItemPack"].AsArray().FirstOrDefault(i => (int)i["uid"] == itemUid);
            return item != null ? (int)item["id"] : 0;
        }
    }
}
