// Stand-in for the game's account/cloud server and the network-time server (the real ones are the publisher's and
// can't be had), on this machine:
// - TCP: MsgFormart messages as the game's TCPHandler sends them (protobuf, varint length prefix). A connection opens
//   with a session request (type 0, area 0, [game id]), answered on area 1 with [session uuid, key of the user files and
//   zips, zip name prefix, upload URL, download URL, device-change limit]. Each request is answered on its area + 1,
//   with the type's success command or 0; accounts (1), the "paid cloud" record (5), cloud-save records (8), discarded
//   devices (9). Activation and password-reset codes are printed to the log, as the mail would carry them.
// - HTTP: POST /upload (multipart part "zip", file "<prefix><user>.zip") keeps the zip and answers "OK";
//   GET /download/<user>.zip gives it back; GET /cgi-bin/gts/time5a.pr answers "0=<ms since 1970 UTC>" from this
//   machine's clock, as the time server the game asks does (UNITY_HOST_MAP points that host here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using ProtoBuf;

namespace GameServer
{
    [ProtoContract]
    public class Message
    {
        [ProtoMember(1)] public string uuid;
        [ProtoMember(2)] public int type;
        [ProtoMember(3)] public int command;
        [ProtoMember(4)] public int area;
        [ProtoMember(5)] public List<string> message = new List<string>();
    }

    public sealed class Server : IDisposable
    {
        public const string ZipPrefix = "cloud_";
        const string Separator = ";#";

        readonly Store store;
        readonly string zips;
        readonly int deviceLimit;
        readonly TextWriter log;
        readonly TcpListener listener;
        readonly WebApplication web;
        readonly List<Session> sessions = new List<Session>();

        public int TcpPort { get; }
        public int HttpPort { get; }

        sealed class Session
        {
            public TcpClient client;
            public string uuid = Guid.NewGuid().ToString("N");
            public string user;
        }

        /// <summary>Starts listening on 127.0.0.1 (port 0: a free one), keeping its data in that folder.</summary>
        public Server(string folder, int tcpPort, int httpPort, int deviceLimit, TextWriter log)
        {
            store = Store.Open(folder);
            zips = Path.Combine(folder, "zips");
            Directory.CreateDirectory(zips);
            this.deviceLimit = deviceLimit;
            this.log = TextWriter.Synchronized(log);

            listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, httpPort));
            web = builder.Build();
            web.MapGet("/cgi-bin/gts/time5a.pr", () => "0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            web.MapPost("/upload", Upload);
            web.MapGet("/download/{file}", Download);
            web.StartAsync().Wait();
            HttpPort = new Uri(web.Urls.First()).Port;
        }

        /// <summary>Cancelled when the program is asked to stop (Ctrl+C, SIGTERM).</summary>
        public CancellationToken Stopping { get { return web.Lifetime.ApplicationStopping; } }

        string HttpBase { get { return "http://127.0.0.1:" + HttpPort + "/"; } }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var session = new Session { client = client };
                lock (sessions) sessions.Add(session);
                _ = Task.Run(() => Serve(session));
            }
        }

        void Serve(Session session)
        {
            try
            {
                NetworkStream stream = session.client.GetStream();
                Message request;
                while ((request = Serializer.DeserializeWithLengthPrefix<Message>(stream, PrefixStyle.Base128, 0)) != null)
                {
                    Message reply;
                    lock (store)
                    {
                        try { reply = Handle(session, request); }
                        catch (ArgumentOutOfRangeException) { reply = new Message { uuid = session.uuid, type = request.type, area = request.area + 1 }; }
                    }
                    reply.message = reply.message.Select(x => x ?? string.Empty).ToList();
                    Serializer.SerializeWithLengthPrefix(stream, reply, PrefixStyle.Base128, 0);
                    stream.Flush();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException) { }
            catch (Exception ex)
            {
                log.WriteLine("connection closed: " + ex.Message);
            }
            finally
            {
                lock (sessions) sessions.Remove(session);
                session.client.Close();
            }
        }

        Message Handle(Session session, Message m)
        {
            var reply = new Message { uuid = session.uuid, type = m.type, area = m.area + 1 };
            List<string> a = m.message;
            if (m.type == 0 && m.area == 0)
            {
                reply.command = 1;
                reply.message = new List<string> { session.uuid, store.ZipCode, ZipPrefix, HttpBase + "upload", HttpBase + "download/", deviceLimit.ToString() };
                return reply;
            }
            if (m.uuid != session.uuid) return reply;
            switch (m.type * 100 + m.area)
            {
                case 100: reply.command = Login(session, a, reply.message); break;
                case 102: reply.command = SignUp(a); break;
                case 106: reply.command = Activate(a); break;
                case 108: reply.command = ResetPassword(a); break;
                case 110: reply.command = RequestResetCode(a); break;
                case 112: reply.command = UpdateDevice(a); break;
                case 500: reply.command = AddPurchase(session, a); break;
                case 502: reply.command = SelectPurchase(session, a, reply.message); break;
                case 800: reply.command = AddRecord(session, a); break;
                case 802: reply.command = SelectRecord(session, a, reply.message); break;
                case 804: reply.command = UpdateRecord(session, a); break;
                case 806: reply.command = UpdateRecordDevice(session, a); break;
                case 808: reply.command = SelectRecordByDevice(session, a, reply.message); break;
                case 810: reply.command = ChangeDevice(session, a); break;
                case 902: reply.command = session.user != null && store.Discarded.Contains(a[0] + a[1]) ? 3 : 0; break;
            }
            return reply;
        }

        Account Find(string email)
        {
            Account account;
            return email != null && store.Accounts.TryGetValue(email, out account) ? account : null;
        }

        // [email, password] -> 10 [id, email, password, account, "1" activated / "0", device, key, value]; 3 logged in elsewhere.
        int Login(Session session, List<string> a, List<string> reply)
        {
            Account account = Find(a[0]);
            if (account == null || account.Password != a[1]) return 0;
            lock (sessions)
                if (sessions.Any(s => s != session && s.user == account.Email)) return 3;
            if (account.Activated) session.user = account.Email;
            reply.AddRange(new[] { account.Id, account.Email, account.Password, account.Email, account.Activated ? "1" : "0",
                account.Device, account.EncryptKey, account.EncryptValue });
            return 10;
        }

        // [password, email, device key, device model, system, language] -> 4, the activation code to the log.
        int SignUp(List<string> a)
        {
            if (string.IsNullOrEmpty(a[0]) || string.IsNullOrEmpty(a[1]) || Find(a[1]) != null) return 0;
            var account = new Account
            {
                Id = store.NextId(), Password = a[0], Email = a[1], Device = a[2], DeviceModel = a[3], System = a[4], Language = a[5],
                ActivationCode = Store.Code(), EncryptKey = Guid.NewGuid().ToString("N"), EncryptValue = Guid.NewGuid().ToString("N")
            };
            store.Accounts[account.Email] = account;
            store.Save();
            log.WriteLine("activation code for " + account.Email + ": " + account.ActivationCode);
            return 4;
        }

        // [password, email, code] -> 7.
        int Activate(List<string> a)
        {
            Account account = Find(a[1]);
            if (account == null || account.Password != a[0] || account.ActivationCode != a[2].Trim()) return 0;
            account.Activated = true;
            store.Save();
            return 7;
        }

        // [email, language] -> 7, the reset code to the log.
        int RequestResetCode(List<string> a)
        {
            Account account = Find(a[0]);
            if (account == null) return 0;
            account.ResetCode = Store.Code();
            store.Save();
            log.WriteLine("password reset code for " + account.Email + ": " + account.ResetCode);
            return 7;
        }

        // [new password, email, code] -> 7.
        int ResetPassword(List<string> a)
        {
            Account account = Find(a[1]);
            if (account == null || account.ResetCode == null || account.ResetCode != a[2].Trim() || string.IsNullOrEmpty(a[0])) return 0;
            account.Password = a[0];
            account.ResetCode = null;
            store.Save();
            return 7;
        }

        // [device id, device model, system, user id] -> 7.
        int UpdateDevice(List<string> a)
        {
            Account account = store.Accounts.Values.FirstOrDefault(x => x.Id == a[3]);
            if (account == null) return 0;
            account.Device = a[0];
            account.DeviceModel = a[1];
            account.System = a[2];
            store.Save();
            return 7;
        }

        // [user, device key, platform, version, game id] -> 1: the account's cloud backup is activated.
        int AddPurchase(Session session, List<string> a)
        {
            if (session.user == null || session.user != a[0]) return 0;
            store.Purchases[a[0]] = new Purchase { Device = a[1], Platform = a[2], Version = a[3], GameId = a[4] };
            store.Save();
            return 1;
        }

        // [user] -> 3 [user, game id, device, platform, version].
        int SelectPurchase(Session session, List<string> a, List<string> reply)
        {
            Purchase p;
            if (session.user == null || session.user != a[0] || !store.Purchases.TryGetValue(a[0], out p)) return 0;
            reply.AddRange(new[] { a[0], p.GameId, p.Device, p.Platform, p.Version });
            return 3;
        }

        // [user, game id, device key] -> 1: the first upload's record, bound to that device.
        int AddRecord(Session session, List<string> a)
        {
            if (session.user == null || session.user != a[0] || store.Records.ContainsKey(a[0]) || !File.Exists(ZipOf(a[0]))) return 0;
            store.Records[a[0]] = new CloudRecord { Id = store.NextId(), User = a[0], GameId = a[1], Device = a[2], Uploaded = Now() };
            store.Save();
            return 1;
        }

        // [user] -> 3 [record id, upload time, game id, device, device changes].
        int SelectRecord(Session session, List<string> a, List<string> reply)
        {
            CloudRecord r;
            if (session.user == null || session.user != a[0] || !store.Records.TryGetValue(a[0], out r)) return 0;
            reply.AddRange(new[] { r.Id, r.Uploaded, r.GameId, r.Device, r.Changes.ToString() });
            return 3;
        }

        // [user] -> 5: a later upload's time.
        int UpdateRecord(Session session, List<string> a)
        {
            CloudRecord r;
            if (session.user == null || session.user != a[0] || !store.Records.TryGetValue(a[0], out r)) return 0;
            r.Uploaded = Now();
            store.Save();
            return 5;
        }

        // [user, device key, changes + 1] -> 7.
        int UpdateRecordDevice(Session session, List<string> a)
        {
            CloudRecord r;
            if (session.user == null || session.user != a[0] || !store.Records.TryGetValue(a[0], out r)) return 0;
            if (a[2] != (r.Changes + 1).ToString() || r.Changes >= deviceLimit) return 0;
            r.Device = a[1];
            r.Changes++;
            store.Save();
            return 7;
        }

        // [game id, device key] -> 9 [record id, user, game id, device, device changes]: the record bound to that device.
        int SelectRecordByDevice(Session session, List<string> a, List<string> reply)
        {
            CloudRecord r = store.Records.Values.FirstOrDefault(x => x.GameId == a[0] && x.Device == a[1]);
            if (session.user == null || r == null) return 0;
            reply.AddRange(new[] { r.Id, r.User, r.GameId, r.Device, r.Changes.ToString() });
            return 9;
        }

        // [new device;#changes + 1;#user, user;#old device;#game id;#old device + game id] -> 11: the record moves to the
        // new device, one change more, within the limit; the old device is discarded from the record.
        int ChangeDevice(Session session, List<string> a)
        {
            string[] to = a[0].Split(Separator);
            string[] from = a[1].Split(Separator);
            CloudRecord r;
            if (to.Length != 3 || from.Length != 4 || session.user == null || session.user != to[2] || to[2] != from[0]) return 0;
            if (!store.Records.TryGetValue(to[2], out r) || r.Device != from[1] || r.GameId != from[2] || from[3] != r.Device + r.GameId) return 0;
            if (to[1] != (r.Changes + 1).ToString() || r.Changes >= deviceLimit) return 0;
            store.Discarded.Remove(to[0] + r.GameId);
            store.Discarded.Add(from[3]);
            r.Device = to[0];
            r.Changes++;
            store.Save();
            return 11;
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        string ZipOf(string user)
        {
            return Path.Combine(zips, Path.GetFileName(user) + ".zip");
        }

        async Task<string> Upload(HttpRequest request)
        {
            if (!request.HasFormContentType) return "ERROR";
            IFormFile file = (await request.ReadFormAsync()).Files["zip"];
            string name = file != null ? Path.GetFileName(file.FileName) : "";
            if (!name.StartsWith(ZipPrefix) || !name.EndsWith(".zip")) return "ERROR";
            string user = name.Substring(ZipPrefix.Length, name.Length - ZipPrefix.Length - 4);
            lock (store)
                if (Find(user) == null || !store.Purchases.ContainsKey(user)) return "ERROR";
            using (FileStream fs = File.Create(ZipOf(user))) await file.CopyToAsync(fs);
            log.WriteLine("cloud save of " + user + " received (" + file.Length + " bytes)");
            return "OK";
        }

        IResult Download(string file)
        {
            string path = Path.Combine(zips, Path.GetFileName(file));
            return File.Exists(path) ? Results.File(File.ReadAllBytes(path), "application/zip") : Results.NotFound();
        }

        public void Dispose()
        {
            listener.Stop();
            lock (sessions) foreach (Session s in sessions) s.client.Close();
            web.StopAsync().Wait();
            web.DisposeAsync().AsTask().Wait();
        }
    }
}
