using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The word filter asks its service (here a listener on this machine) whether a text is clean.
public class WordFilterTests
{
    // an HTTP listener on a free port of this machine
    internal static HttpListener LocalServer(out int port)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        return server;
    }

    [Fact]
    public async Task WordFilterRequestIsSignedOverTheTimestampItSends()
    {
        using var server = LocalServer(out int port);
        var service = new DirtyWordsService { serviceUrl = $"http://127.0.0.1:{port}/JudgeName" };

        Task<RecvJsonObject> answer = service.CheckValidFullWords("say \"hello\"");
        HttpListenerContext call = await server.GetContextAsync();
        string sent = new System.IO.StreamReader(call.Request.InputStream).ReadToEnd();
        var query = call.Request.QueryString;
        string signed = "appid=" + query["appid"] + "&timestamp=" + query["timestamp"] + "&uin=" + query["uin"];
        bool signMatches = query["sign"] == System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant();
        byte[] body = Encoding.UTF8.GetBytes("{\"msg\":\"hello\",\"checkret\":" + (signMatches ? 0 : 1) + "}");
        call.Response.OutputStream.Write(body);
        call.Response.Close();

        Assert.True(signMatches);
        Assert.Equal("say \"hello\"", UnityEngine.JsonUtility.FromJson<SendJsonObject>(sent).msg);
        Assert.Equal(0, (await answer).checkret);
    }

    [Fact]
    public async Task AFormPostedOverPlainHttpCarriesNoAccount()
    {
        using var server = LocalServer(out int port);
        var service = new DirtyWordsService { serviceUrl = $"http://127.0.0.1:{port}/JudgeName" };
        var request = (HttpWebRequest)WebRequest.Create(service.BuildURL());

        Task<HttpWebResponse> answer = Task.Run(() => service.PostForm(request, "Agent", "application/json", Encoding.UTF8.GetBytes("hello")));
        HttpListenerContext call = await server.GetContextAsync();
        string authorization = call.Request.Headers["Authorization"];
        call.Response.Close();

        Assert.Null(authorization);
        Assert.Equal(HttpStatusCode.OK, (await answer).StatusCode);
    }
}
