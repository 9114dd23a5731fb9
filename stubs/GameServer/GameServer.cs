// Plain stand-in for the game server: speaks the client's protocol as HttpBehaviour writes it (first connect,
// session, key, AES, protobuf, the ObjPackage envelope) and answers each url from a data file of its folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ProtoBuf;
using ProtoBuf.Meta;

namespace GameServerStandIn
{
    /// <summary>
    /// A url's answer is the file &lt;folder&gt;/&lt;url&gt;.json: {"type": response class, "obj": its fields,
    /// "errorCode": 0, "playerInfo": {...}, "taskContents": [...]}; a url with no file gets an empty success answer; the
    /// shop's urls, the draws and the campaign's battles may have a file a shop, a good, a draw or a stage (&lt;url&gt;_&lt;key&gt;.json, see Respond). The server keeps no game
    /// rules; only the handshake, the update check, the SDK login and the billing urls are its own.
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        public const string ServerPath = "/zhmjServer/";
        // HttpBehaviour.CreateKey: key = MD5(UTF8(session + salt) ‖ iv)
        const string KeySalt = "YOUR_KEY_SALT";
        // HttpBehaviour.ExceptionConst
        const int Error = 901, SessionExpired = 902;

        static readonly Assembly Game = typeof(PlayerInfo).Assembly;
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        class Session { public byte[] Key, IV; }

        /// <summary>Wire form of the client's ObjPackage&lt;T&gt;: 1 obj, 2 taskContents, 4 errorCode, 5 playerInfo.</summary>
        [ProtoContract]
        class Envelope
        {
            [ProtoMember(1)] public byte[] obj;
            [ProtoMember(2)] public List<byte[]> taskContents;
            [ProtoMember(4)] public int errorCode;
            [ProtoMember(5)] public byte[] playerInfo;
        }

        class ServerError : Exception
        {
            public readonly int Status;
            public ServerError(int status, string message) : base(message) { Status = status; }
        }

        readonly string dataDir;
        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();
        readonly ConcurrentDictionary<string, bool> orders = new ConcurrentDictionary<string, bool>();

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + ServerPath; } }
        public Action<string> Log = Console.WriteLine;

        /// <param name="port">0 takes a free port.</param>
        public GameServer(string dataDir, int port = 8080)
        {
            this.dataDir = dataDir;
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add(BaseUrl);
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public GameServer Start()
        {
            listener.Start();
            Task.Run(Loop);
            return this;
        }

        /// <summary>Billing stays unpaid; only a test's own call marks an order paid.</summary>
        public void SetPaid(string orderId)
        {
            orders[orderId] = true;
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Handle(ctx);
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string url = ctx.Request.Url.AbsolutePath.Substring(ServerPath.Length);
            int status = 200;
            byte[] reply;
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                reply = Answer(url, body, ctx.Request.Headers);
            }
            catch (ServerError e)
            {
                status = e.Status;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (Exception e)
            {
                status = Error;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            if (Log != null) Log(status + " " + url + (ctx.Request.Headers["er"] == "1" ? " er" : "") + (ctx.Request.Headers["dr"] == "1" ? " dr" : "")
                + (status != 200 ? ": " + Encoding.UTF8.GetString(reply) : ""));
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }

        byte[] Answer(string url, byte[] body, System.Collections.Specialized.NameValueCollection headers)
        {
            if (url == "firstConnect")
                return FirstConnect();

            Session session;
            if (!sessions.TryGetValue(headers["session"] ?? "", out session))
                throw new ServerError(SessionExpired, "session_exception");
            if (headers["er"] == "1")
                body = Crypt(Convert.FromBase64String(Encoding.ASCII.GetString(body)), session, false);

            object obj;
            int errorCode;
            object player;
            List<byte[]> tasks;
            Respond(url, body, out obj, out errorCode, out player, out tasks);

            byte[] reply = obj == null ? new byte[0] : Proto(obj);
            if (headers["includeOther"] == "1")
            {
                Envelope env = new Envelope { obj = reply, errorCode = errorCode };
                if (player != null) env.playerInfo = Proto(player);
                env.taskContents = tasks;
                reply = Proto(env);
            }
            else if (errorCode != 0)
                throw new ServerError(errorCode, "error " + errorCode);
            if (headers["dr"] == "1")
                reply = Encoding.ASCII.GetBytes(Convert.ToBase64String(Crypt(reply, session, true)));
            return reply;
        }

        byte[] FirstConnect()
        {
            string id = Guid.NewGuid().ToString("N");
            Session s = new Session { IV = RandomNumberGenerator.GetBytes(16) };
            using (MD5 md5 = MD5.Create())
            {
                byte[] seed = Encoding.UTF8.GetBytes(id + KeySalt);
                byte[] buf = new byte[seed.Length + s.IV.Length];
                Buffer.BlockCopy(seed, 0, buf, 0, seed.Length);
                Buffer.BlockCopy(s.IV, 0, buf, seed.Length, s.IV.Length);
                s.Key = md5.ComputeHash(buf);
            }
            sessions[id] = s;
            // The config points the client at this server (InitScene reads "URL" and "PayURL").
            string config = JsonSerializer.Serialize(new { URL = new[] { BaseUrl }, PayURL = BaseUrl });
            LoginResponse resp = new LoginResponse { sessionId = id, randomBytes = s.IV, config = new ConnectServer { config = config } };
            return Proto(resp);
        }

        void Respond(string url, byte[] body, out object obj, out int errorCode, out object player, out List<byte[]> tasks)
        {
            Load(url, out obj, out errorCode, out player, out tasks);
            switch (url)
            {
                case "update/checkDownload":
                    // no update
                    obj = New("CheckDownloadResp");
                    break;
                case "u9Login":
                    if (U9Token.Check((string)Get(Parse("U9LoginRequest", body), "token")) == null)
                        throw new ServerError(Error, "bad token");
                    break;
                case "InitStore":
                case "RefreshStore":
                    // one shop a file: <url>_<typeId>.json when the folder has it
                    LoadFor(url, Get(Parse("StoreReq", body), "typeId"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "buyStoreItem":
                    // one good a file: buyStoreItem_<id>.json when the folder has it
                    LoadFor(url, Get(Parse("StoreBuyItemReq", body), "id"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "DoLookFor":
                    // one draw a file: DoLookFor_gold1.json, DoLookFor_silver10.json … when the folder has it
                    object draw = Parse("LookForReq", body);
                    LoadFor(url, ((bool)Get(draw, "isSilverLookFor") ? "silver" : "gold") + Get(draw, "count"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "PVEBattle":
                case "PVEBattleEnd":
                    // one stage a file: PVEBattle_<daguanID>_<xiaoguanID>.json when the folder has it
                    object stage = Parse(url == "PVEBattle" ? "StartPVEPB" : "PVEBattleEndReq", body);
                    LoadFor(url, Get(stage, "daguanID") + "_" + Get(stage, "xiaoguanID"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "ChangeFormation":
                    // one team a file: ChangeFormation_<wuJiang1>-<wuJiang2>-<wuJiang3>-<wuJiang4>.json when the folder has it
                    object team = Parse("ChangeFormationReq", body);
                    LoadFor(url, Get(team, "wuJiang1") + "-" + Get(team, "wuJiang2") + "-" + Get(team, "wuJiang3") + "-" + Get(team, "wuJiang4"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "DropGuide":
                    // one item a file: DropGuide_<itemName>.json when the folder has it
                    LoadFor(url, Get(Parse("DropGuideReq", body), "itemName"), ref obj, ref errorCode, ref player, ref tasks);
                    break;
                case "createOrder":
                    string orderId = Guid.NewGuid().ToString("N");
                    orders[orderId] = false;
                    obj = obj ?? New("CreateOrderResp");
                    Set(obj, "orderId", orderId);
                    break;
                case "checkOrder":
                    obj = obj ?? New("CheckOrderResp");
                    Set(obj, "success", Paid((string)Get(Parse("CheckOrderReq", body), "orderId")));
                    break;
                case "takeOrder":
                    obj = obj ?? New("TakeOrderResp");
                    // 0 paid, 2 not yet paid
                    Set(obj, "status", Paid((string)Get(Parse("TakeOrderReq", body), "serialNum")) ? 0 : 2);
                    break;
            }
        }

        bool Paid(string orderId)
        {
            bool paid;
            return orderId != null && orders.TryGetValue(orderId, out paid) && paid;
        }

        /// <summary>The answer of &lt;url&gt;_&lt;key&gt;.json instead of &lt;url&gt;.json when the folder has that file.</summary>
        void LoadFor(string url, object key, ref object obj, ref int errorCode, ref object player, ref List<byte[]> tasks)
        {
            if (File.Exists(Path.Combine(dataDir, url + "_" + key + ".json")))
                Load(url + "_" + key, out obj, out errorCode, out player, out tasks);
        }

        void Load(string url, out object obj, out int errorCode, out object player, out List<byte[]> tasks)
        {
            obj = null;
            errorCode = 0;
            player = null;
            tasks = null;
            string file = Path.Combine(dataDir, url + ".json");
            if (!File.Exists(file)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement root = doc.RootElement, e;
                Type type = Find(root.GetProperty("type").GetString());
                obj = root.TryGetProperty("obj", out e) ? e.Deserialize(type, Json) : Activator.CreateInstance(type);
                if (root.TryGetProperty("errorCode", out e)) errorCode = e.GetInt32();
                if (root.TryGetProperty("playerInfo", out e)) player = e.Deserialize<PlayerInfo>(Json);
                if (root.TryGetProperty("taskContents", out e))
                {
                    tasks = new List<byte[]>();
                    foreach (JsonElement t in e.EnumerateArray()) tasks.Add(Proto(t.Deserialize(Find("TaskContent"), Json)));
                }
            }
        }

        static Type Find(string name)
        {
            Type t = Game.GetType(name);
            if (t == null) throw new InvalidOperationException("no message class " + name);
            return t;
        }

        static object New(string type) { return Activator.CreateInstance(Find(type)); }

        static object Parse(string type, byte[] body)
        {
            using (MemoryStream ms = new MemoryStream(body))
                return RuntimeTypeModel.Default.Deserialize(ms, null, Find(type));
        }

        static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }

        static void Set(object o, string field, object value) { o.GetType().GetField(field).SetValue(o, value); }

        static byte[] Proto(object o)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                RuntimeTypeModel.Default.Serialize(ms, o);
                return ms.ToArray();
            }
        }

        static byte[] Crypt(byte[] data, Session s, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform t = encrypt ? aes.CreateEncryptor(s.Key, s.IV) : aes.CreateDecryptor(s.Key, s.IV))
                    return t.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
