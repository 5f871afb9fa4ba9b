// Stand-in for the game's HTTP server: answers the endpoints testHttp calls on 127.0.0.1 and keeps what it is sent.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
        readonly List<string> announcements = new List<string>();
        int nextAccountId = 10001;

        public string Url { get; private set; }

        /// <summary>Listens on 127.0.0.1 at a free port; Url is the base address the game's setting points at.
        /// The announcements are the lines of the file GAME_ANNOUNCE_FILE names, if set.</summary>
        public Server()
        {
            string file = Environment.GetEnvironmentVariable("GAME_ANNOUNCE_FILE");
            if (!string.IsNullOrEmpty(file)) announcements.AddRange(System.IO.File.ReadAllLines(file));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = listener.EndGetContext(ar); } catch (Exception) { return; }
            listener.BeginGetContext(OnRequest, null);
            var q = ctx.Request.QueryString;
            if (ctx.Request.HasEntityBody)
                using (var reader = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    q.Add(System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd()));
            string body;
            lock (tables) body = Answer(ctx.Request.Url.AbsolutePath.Trim('/'), q);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        string Answer(string path, System.Collections.Specialized.NameValueCollection q)
        {
            switch (path)
            {
                case "api/getannounce":
                    return JsonSerializer.Serialize(new { status = announcements.Count > 0, data = announcements });
                case "api/getdata1":
                    {
                        var where = JsonSerializer.Deserialize<Dictionary<string, string>>(q["Where"] ?? "{}");
                        var rows = new List<Dictionary<string, string>>();
                        foreach (var row in Table(q["TableName"]))
                        {
                            bool match = true;
                            foreach (var kv in where) if (!row.TryGetValue(kv.Key, out var v) || v != kv.Value) match = false;
                            if (match) rows.Add(row);
                        }
                        return JsonSerializer.Serialize(new { status = 1, data = rows });
                    }
                case "account/createrole":
                    {
                        string name = q["AccountName"];
                        if (string.IsNullOrEmpty(name)) return JsonSerializer.Serialize(new { status = -1 });
                        foreach (var row in Table("account"))
                            if (row["AccountName"] == name) return JsonSerializer.Serialize(new { status = -2 });
                        string id = (nextAccountId++).ToString();
                        Table("account").Add(new Dictionary<string, string> { { "AccountName", name }, { "AccountID", id } });
                        return JsonSerializer.Serialize(new { status = 1, data = new { accountID = id } });
                    }
                case "save/create":
                    {
                        // A cloud save account for the game's account; ServerSaveData sends the save only for a paying player.
                        var save = new Dictionary<string, string> { { "AccountID", q["AccountID"] ?? "" }, { "saveaccount", "S" + nextAccountId }, { "saveid", (nextAccountId++).ToString() }, { "data", "" } };
                        Table("save").Add(save);
                        return JsonSerializer.Serialize(new { status = 0, saveaccount = save["saveaccount"], saveid = int.Parse(save["saveid"]) });
                    }
                case "save/upload":
                case "save/download":
                    {
                        var save = Table("save").Find(r => r["saveaccount"] == q["saveaccount"] && r["saveid"] == q["saveid"]);
                        if (save == null || (path == "save/download" && save["data"] == "")) return JsonSerializer.Serialize(new { status = -1 });
                        if (path == "save/upload") save["data"] = q["data"] ?? "";
                        return JsonSerializer.Serialize(new { status = 0, data = save["data"] });
                    }
                default:
                    return JsonSerializer.Serialize(new { status = -1 });
            }
        }

        List<Dictionary<string, string>> Table(string name)
        {
            if (!tables.TryGetValue(name ?? "", out var t)) tables[name ?? ""] = t = new List<Dictionary<string, string>>();
            return t;
        }

        public void Dispose() { listener.Close(); }
    }
}
