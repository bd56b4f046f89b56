// Stand-in for the game's server: answers NDHttpPost's commands from data.json and serves cdn/ to GET requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class GameServer
{
    public const string Key = "YOUR_CHECKSUM_KEY"; // NDHttpPost.md5_hash_key
    readonly HttpListener _listener = new HttpListener();
    readonly JObject _data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
    readonly Dictionary<string, JObject> _told = new Dictionary<string, JObject>();
    public string Url { get; private set; }
    public readonly System.Collections.Concurrent.ConcurrentQueue<(string Cmd, JObject Req)> Requests = new();   // what reached it, for tests

    public static void Main(string[] args)
    {
        Console.WriteLine(Start(args.Length > 0 ? int.Parse(args[0]) : 0).Url);
        Thread.Sleep(Timeout.Infinite);
    }

    public static GameServer Start(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var server = new GameServer { Url = "http://127.0.0.1:" + port + "/" };
        server._listener.Prefixes.Add(server.Url);
        server._listener.Start();
        new Thread(server.Loop) { IsBackground = true }.Start();
        return server;
    }

    public void Stop() { _listener.Close(); }

    void Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); } catch (Exception) { return; }
            try { Handle(ctx); }
            catch (ObjectDisposedException) { return; }   // stopped while it answered: the answer goes nowhere
            catch (Exception e) { Console.Error.WriteLine(e); ctx.Response.StatusCode = 500; }
            ctx.Response.Close();
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        byte[] body;
        if (ctx.Request.HttpMethod == "GET")
        {
            string file = Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(path));
            if (!path.StartsWith("cdn/") || path.Contains("..") || !File.Exists(file)) { ctx.Response.StatusCode = 404; return; }
            body = File.ReadAllBytes(file);
        }
        else
        {
            string cmd = path.Split('/').Last();
            var form = new StreamReader(ctx.Request.InputStream).ReadToEnd().Split('&').Select(p => p.Split('='))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            string data, sum;
            form.TryGetValue("data", out data);
            form.TryGetValue("chkSum", out sum);
            JObject answer;
            if (data == null || sum != Md5(data + Key))
                answer = new JObject { [cmd] = _data["_chkSumError"].DeepClone() };
            else if (_data[cmd] == null) { ctx.Response.StatusCode = 404; return; }
            else
            {
                var req = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
                Requests.Enqueue((cmd, req));
                answer = Answer(cmd, req);
            }
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(answer.ToString()));
            body = Encoding.UTF8.GetBytes(new JObject { ["data"] = b64, ["chkSum"] = Md5(b64 + Key) }.ToString());
        }
        ctx.Response.OutputStream.Write(body, 0, body.Length);
    }

    // The command's entry in data.json; a login for a user id it doesn't know gets the new-user entry merged in, and a login
    // carries the user's inventory (its getinventory answer). An entry "command?field=value" answers instead when the request's
    // field has that value (a challenge stage's mini game), or what the user told before, the latest first (tutorialstart's
    // step, tutorialdone's type, the game it "ended"; the e-mail it logged in by, kept with the id loginemail answers), or a
    // field of an object the request holds (endmusicgame's result: clear). "command?a=x&b=y" needs both, and comes before either alone.
    JObject Answer(string cmd, JObject req)
    {
        JObject told = Told((string)req["userid"] ?? "");
        string key = cmd == "tutorialstart" ? "step" : cmd == "tutorialdone" ? "tutorialtype" : cmd.StartsWith("end") && cmd.EndsWith("game") ? "ended" : null;
        if (key != null && req[key == "ended" ? "gameid" : key] is JToken value)
        {
            told.Remove(key);
            told.AddFirst(new JProperty(key, value));
        }
        var values = told.Properties().Concat(req.Properties()).Concat(req.Properties().SelectMany(p => p.Value is JObject o ? o.Properties() : Enumerable.Empty<JProperty>())).Select(p => p.Name + "=" + p.Value).ToList();
        JToken entry = values.SelectMany(a => values.Select(b => a + "&" + b)).Concat(values).Select(v => _data[cmd + "?" + v]).FirstOrDefault(v => v != null) ?? _data[cmd];
        var answer = Entry(entry);
        if (cmd == "loginemail") Told((string)answer[cmd]["userid"])["email"] = req["email"];
        if (cmd == "login" && (string)req["userid"] != (string)answer["login"]["userid"])
            answer.Merge(_data["_newUser"].DeepClone());
        if (cmd == "login") answer.Merge(Answer("getinventory", req));
        if (answer[cmd] == null) answer[cmd] = new JObject { ["status"] = 1, ["status_desc"] = "" };
        Fill(answer, req);
        return answer;
    }

    JObject Told(string user) => _told.TryGetValue(user, out JObject told) ? told : _told[user] = new JObject();

    // An entry with "_as": that entry's answer with its own fields over it.
    JObject Entry(JToken entry)
    {
        var answer = (JObject)entry.DeepClone();
        if (answer["_as"] is not JToken name) return answer;
        answer.Remove("_as");
        JObject under = Entry(_data[(string)name]);
        under.Merge(answer, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        return under;
    }

    // Echo: a value "$name" becomes the request's field name, a key "$name" its value; "{url}" is this server's address.
    void Fill(JToken token, JObject req)
    {
        foreach (var p in token.Children<JProperty>().ToList())
            if (p.Name.StartsWith("$") && req[p.Name.Substring(1)] != null) { p.Remove(); ((JObject)token)[(string)req[p.Name.Substring(1)]] = p.Value; }
        foreach (var child in token.Children().ToList())
        {
            var v = child is JProperty jp ? jp.Value : child;
            if (v.Type == JTokenType.String && ((string)v).StartsWith("$") && req[((string)v).Substring(1)] != null)
                v.Replace(req[((string)v).Substring(1)].DeepClone());
            else if (v.Type == JTokenType.String && ((string)v).Contains("{url}"))
                v.Replace(((string)v).Replace("{url}", Url));
            else Fill(v, req);
        }
    }

    static string Md5(string s)
    {
        return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
    }
}
