// A replacement for the game-box web service (the hosts under gamebox.example): a small server that
// does the service's work for the calls the RaldaBex.Common library makes. Accounts, games and
// collections come from the JSON files in seed/, web pages and downloads from www/; accounts
// registered and check-ins made while it runs are kept in memory. It routes by path, whatever the host,
// so the library reaches it through a proxy setting (http_proxy=http://127.0.0.1:PORT).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameBoxServer
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        private readonly JArray accounts, games, collections;
        private readonly HashSet<string> checkins = new HashSet<string>();
        private readonly object lockHelper = new object();
        public readonly string LogFile, FilesFolder;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Start(port);
            Console.WriteLine("game-box web service replacement on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening at port for this machine, serving each request on its own thread.</summary>
        public static Server Start(int port)
        {
            Server server = new Server(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
            // Requests through a proxy name the service's hosts, which only a "*" prefix takes; Mono
            // then listens on every address, so Serve answers this machine alone.
            server.listener.Prefixes.Add("http://*:" + port + "/");
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        private Server(string home)
        {
            rsa.FromXmlString(File.ReadAllText(home + "private_key.xml"));
            accounts = JArray.Parse(File.ReadAllText(home + "seed/accounts.json"));
            games = JArray.Parse(File.ReadAllText(home + "seed/games.json"));
            collections = JArray.Parse(File.ReadAllText(home + "seed/collections.json"));
            LogFile = home + "log.txt";
            FilesFolder = home + "www" + Path.DirectorySeparatorChar;
            // the file to download, 4 MB, made here rather than shipped
            string download = FilesFolder + "download/client.air";
            if (!File.Exists(download))
            {
                byte[] data = new byte[4 << 20];
                new Random(2026).NextBytes(data);
                Directory.CreateDirectory(Path.GetDirectoryName(download));
                File.WriteAllBytes(download, data);
            }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx = listener.GetContext();
                new Thread(() => Serve(ctx)) { IsBackground = true }.Start();
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (!IPAddress.IsLoopback(ctx.Request.RemoteEndPoint.Address))
                    ctx.Response.Abort();
                else if (path == "/pcbox/boxInit.php" && ctx.Request.HttpMethod == "POST")
                    Reply(ctx, User(ReadRequest(ctx.Request)));
                else if (path == "/pcbox/index.php")
                    Reply(ctx, Open(ctx.Request.QueryString));
                else if (path == "/avatar.php")
                    Avatar(ctx, ctx.Request.QueryString["uid"] ?? "", ctx.Request.QueryString["size"]);
                else
                    SendFile(ctx, path);
            }
            catch (Exception)
            {
                // the client went away, or sent what this server can't read
                try { ctx.Response.Abort(); } catch { }
            }
        }

        // appData: the URL-encoded base64 of the request, RSA-encrypted block by block with the public key
        private NameValueCollection ReadRequest(HttpListenerRequest request)
        {
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] cipher = Convert.FromBase64String(HttpUtility.ParseQueryString(body)["appData"]);
            int blockSize = rsa.KeySize / 8;
            MemoryStream plain = new MemoryStream();
            for (int offset = 0; offset < cipher.Length; offset += blockSize)
            {
                byte[] block = new byte[blockSize];
                Array.Copy(cipher, offset, block, 0, blockSize);
                byte[] text = rsa.Decrypt(block, false);
                plain.Write(text, 0, text.Length);
            }
            return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(plain.ToArray()));
        }

        private string User(NameValueCollection q)
        {
            if (q["datatype"] != "user")
                return "error";
            lock (lockHelper)
            {
                JToken user = accounts.FirstOrDefault(a => (string)a["user_name"] == q["user_name"]);
                string checkin = q["user_id"] + "@" + DateTime.Today.ToString("yyyy-MM-dd");
                switch (q["sign"])
                {
                    case "user_login":
                        if (user == null || (string)user["user_pass"] != q["user_pass"])
                            return "error";
                        return new JObject
                        {
                            { "user_id", user["user_id"] }, { "user_name", user["user_name"] },
                            { "user_nick", user["user_nick"] }, { "user_email", user["user_email"] },
                            { "user_token", Guid.NewGuid().ToString("N") }, { "isOnline", "1" }
                        }.ToString(Formatting.None);
                    case "user_check":
                        return user != null ? "true" : "false";
                    case "user_register":
                        string mainId = q["user_large_id"];
                        if (user != null || string.IsNullOrEmpty(q["user_name"]) || !accounts.Any(a => (string)a["user_id"] == mainId && (string)a["main_id"] == ""))
                            return "error";
                        accounts.Add(new JObject
                        {
                            { "user_id", (accounts.Max(a => (int)a["user_id"]) + 1).ToString() }, { "user_name", q["user_name"] },
                            { "user_pass", q["user_pass"] }, { "user_nick", q["user_name"] }, { "user_email", "" }, { "main_id", mainId }
                        });
                        return "success";
                    case "user_checkin":
                        return accounts.Any(a => (string)a["user_id"] == q["user_id"]) && checkins.Add(checkin) ? "success" : "error";
                    case "user_checkin_status":
                        return checkins.Contains(checkin) ? "1" : "0";
                }
            }
            return "error";
        }

        private string Open(NameValueCollection q)
        {
            switch (q["action"])
            {
                case "game_list":
                    JToken[] found = games.Where(g => (q["game_id"] == null || (string)g["game_id"] == q["game_id"])
                        && (q["game_host"] == null || (string)g["game_host"] == q["game_host"])).ToArray();
                    return found.Length == 0 ? "query is empty" : new JArray(found).ToString(Formatting.None);
                case "user_collection":
                    lock (lockHelper)
                        return new JArray(collections.Where(c => (string)c["uid"] == q["user_id"])).ToString(Formatting.None);
                case "user_collection_delete":
                    lock (lockHelper)
                    {
                        JToken collection = collections.FirstOrDefault(c => (string)c["id"] == q["collection_id"]);
                        if (collection == null)
                            return "error";
                        collection.Remove();
                        return "success";
                    }
                case "log":
                    lock (lockHelper)
                        File.AppendAllText(LogFile, q["log"] + Environment.NewLine);
                    return "success";
            }
            return "action file is not exists";
        }

        private void Avatar(HttpListenerContext ctx, string uid, string size)
        {
            int side = size == "small" ? 48 : size == "middle" ? 120 : 200;
            int hash = uid.Aggregate(17, (h, c) => h * 31 + c);
            MemoryStream png = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(side, side))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.FromArgb(255, hash & 0xFF, (hash >> 8) & 0xFF, (hash >> 16) & 0xFF));
                using (Brush brush = new SolidBrush(Color.FromArgb(255, 255 - (hash & 0xFF), 255 - ((hash >> 8) & 0xFF), 200)))
                    g.FillEllipse(brush, side / 4, side / 8, side / 2, side / 2);
                bitmap.Save(png, ImageFormat.Png);
            }
            ctx.Response.ContentType = "image/png";
            Send(ctx, png.ToArray());
        }

        // a file of www/, whole or the byte range asked for; large files go out at about 3 MB a second
        private void SendFile(HttpListenerContext ctx, string path)
        {
            string file = Path.GetFullPath(FilesFolder + (path == "/" ? "index.html" : Uri.UnescapeDataString(path).TrimStart('/')));
            if (!file.StartsWith(FilesFolder) || !File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                Send(ctx, Encoding.UTF8.GetBytes("not found"));
                return;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                long start = 0, end = stream.Length - 1;
                string range = ctx.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    string[] bounds = range.Substring(6).Split('-');
                    start = long.Parse(bounds[0]);
                    if (bounds[1] != "")
                        end = Math.Min(long.Parse(bounds[1]), end);
                    if (start > end)
                    {
                        ctx.Response.StatusCode = 416;
                        ctx.Response.AddHeader("Content-Range", "bytes */" + stream.Length);
                        ctx.Response.Close();
                        return;
                    }
                    ctx.Response.StatusCode = 206;
                    ctx.Response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + stream.Length);
                }
                ctx.Response.ContentType = file.EndsWith(".html") ? "text/html; charset=utf-8" : "application/octet-stream";
                ctx.Response.ContentLength64 = end - start + 1;
                stream.Seek(start, SeekOrigin.Begin);
                byte[] buffer = new byte[64 * 1024];
                for (long left = end - start + 1; left > 0; )
                {
                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    ctx.Response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                    if (left > 0)
                        Thread.Sleep(20);
                }
                ctx.Response.Close();
            }
        }

        private static void Reply(HttpListenerContext ctx, string text)
        {
            ctx.Response.ContentType = "text/html; charset=utf-8";
            Send(ctx, Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerContext ctx, byte[] data)
        {
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
