using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the host runs it, against the server stand-in on a free port.</summary>
public sealed class World : IDisposable
{
    public readonly GameServer Server;
    public string Url;
    static readonly HttpClient client = new HttpClient();
    readonly string prefs = Path.GetTempFileName();
    HttpListener front;
    string[] broken = { };

    /// <summary>Requests that reached the server through the front that Break puts up, by route.</summary>
    public readonly ConcurrentDictionary<string, int> Requests = new ConcurrentDictionary<string, int>();

    public World(string savedPrefs = "{}")
    {
        Server = new GameServer(Path.Combine(AppContext.BaseDirectory, "players.txt"));
        int port = FreePort();
        Server.Start(port);
        Url = "http://127.0.0.1:" + port;
        File.WriteAllText(prefs, savedPrefs);
        Joystick.Hold(0, 0);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.Start(prefs);
        PointAtServer();
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>From now on the game reaches the server through a front that counts the requests
    /// and answers these routes with an error; Break() with no route lets everything through.</summary>
    public void Break(params string[] routes)
    {
        broken = routes;
        if (front != null) return;
        string server = Url;
        int port = FreePort();
        front = new HttpListener();
        front.Prefixes.Add("http://127.0.0.1:" + port + "/");
        front.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = front.GetContext(); }
                catch (Exception) { return; }
                string route = context.Request.Url.AbsolutePath.Split("/game/")[1];
                Requests.AddOrUpdate(route, 1, (_, n) => n + 1);
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (broken.Contains(route)) context.Response.StatusCode = 500;
                else context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(Send(server, route, form)));
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        Url = "http://127.0.0.1:" + port;
        PointAtServer();
    }

    /// <summary>Runs the game for that long in frames of the host's length.</summary>
    public void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FrameLength)
        {
            Engine.Frame(Host.FrameLength);
            PointAtServer();
        }
    }

    /// <summary>A reloaded scene names the default server again; point it back at this one.</summary>
    void PointAtServer()
    {
        foreach (Servers servers in Engine.SceneObjects().Select(g => g.GetComponent<Servers>()).Where(s => s != null))
            servers.server = Url;
    }

    /// <summary>Runs a host command; a command that the host can't carry out fails the test.</summary>
    public string Do(string command)
    {
        string answer = Host.Execute(command);
        Assert.False(answer.StartsWith("command failed") || answer.StartsWith("unknown command"), command + ": " + answer);
        return answer;
    }

    public string Show(string name = null) => Host.Show(name);

    public string Get(string name, string field) => Host.Get(name, field);

    public GameServer.PlayerRecord Player(string name) => Server.Players.First(p => p.Name == name);

    public void Login(string name)
    {
        Do("type NameField " + name);
        Do("call Launcher Launcher.Login");
        Run(2.5f);
    }

    public string Post(string route, string form) => Send(Url, route, form);

    static string Send(string url, string route, string form)
    {
        var content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
        return client.PostAsync(url + "/game/" + route, content).Result.Content.ReadAsStringAsync().Result;
    }

    public bool Has(string name) => Engine.SceneObjects().Any(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"));

    public T Find<T>(string name) => Host.Find(name).GetComponent<T>();

    public void Dispose()
    {
        front?.Close();
        Server.Dispose();
        File.Delete(prefs);
    }
}
