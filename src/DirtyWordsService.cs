/*
 * Checks a chat message against a remote word-filter service over HTTP. CheckValidFullWords turns
 * the message into JSON, and CreateWebRequest POSTs it to the URL from BuildURL. That URL's query
 * carries uin, timestamp, appid and an MD5 sign that BuildSign computes from the same values, and
 * the JSON reply is parsed into RecvJsonObject. PostForm is a separate HttpWebRequest helper that
 * the other methods never call.
 */
using UnityEngine;
using System.Net;
using System;
using System.IO;
using UnityEngine.Networking;
using System.Text;

public class DirtyWordsService
{
    public string appID = "1";
    public string userID = "1001";
    public string serviceUrl = "http://203.0.113.10:8888/JudgeName";

    /// <summary>
    /// Keys are hashed in a different order (appid, timestamp, uin) from the query, and the
    /// timestamp must be the same string the query sends.
    /// </summary>
    string BuildSign(string timestamp)
    {
        string sign = "";

        sign = sign + "appid=" + appID + "&";
        sign = sign + "timestamp=" + timestamp + "&";
        sign = sign + "uin=" + userID;

        return MD5Helper.EncryptString(sign);
    }

    string BuildParam()
    {
        // UTC ticks count 100-nanosecond units from year 1, so this is an 18-digit number, not
        // Unix seconds.
        string timestamp = DateTime.Now.ToUniversalTime().Ticks.ToString();
        string param = "?";

        param = param + "uin=" + userID + "&";
        param = param + "timestamp=" + timestamp + "&";
        param = param + "appid=" + appID + "&";
        // The result looks like ?uin=1001&timestamp=...&appid=1&sign=<md5>, with no trailing
        // ampersand.
        param = param + "sign=" + BuildSign(timestamp);

        return param;
    }

    public Uri BuildURL()
    {
        string uri = serviceUrl;
        Uri fullUrl = null;
        // serviceUrl must not already hold a query, because BuildParam begins with '?'. If parsing
        // fails, null is returned.
        if (Uri.TryCreate(uri + BuildParam(), UriKind.Absolute, out fullUrl))
        {
            Debug.Log("Host: " + fullUrl.Host);
            Debug.Log("Port: " + fullUrl.Port);
            Debug.Log("Path: " + fullUrl.AbsolutePath);
            Debug.Log("Query: " + fullUrl.Query);
        }
        return fullUrl;
    }

    string BuildContent(string msg)
    {
        SendJsonObject chat = new SendJsonObject();
        // uid takes appID and account takes userID, while rolename and msg both carry the message
        // text.
        chat.uid = appID;
        chat.account = userID;
        chat.rolename = msg;
        chat.msg = msg;

        return JsonUtility.ToJson(chat);
    }

    public async System.Threading.Tasks.Task<RecvJsonObject> CheckValidFullWords(string msg)
    {
        System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(CheckCert);
        string param = BuildContent(msg);
        var request = CreateWebRequest(param);

        await request.SendWebRequest();

        // On a network or HTTP error this returns null, so callers must check for it.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            Debug.Log(request.isNetworkError);
            Debug.Log(request.isHttpError);
            return null;
        }
        else
        {
            Debug.Log(request.downloadHandler.text);
            RecvJsonObject chat = JsonUtility.FromJson<RecvJsonObject>(request.downloadHandler.text);

            return chat;
        }
    }

    bool CheckCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain, 
        System.Net.Security.SslPolicyErrors sslPolicyErrors) 
    {
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
    }

    UnityWebRequest CreateWebRequest(string data)
    {
        // A null from BuildURL makes ToString throw here.
        var webRequest = new UnityWebRequest(BuildURL().ToString());
        var uploadHandler = new UploadHandlerRaw(UTF8Encoding.UTF8.GetBytes(data));
        uploadHandler.contentType = "application/json;charset=utf-8";
        webRequest.uploadHandler = uploadHandler;
        webRequest.method = "POST";
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }

    public HttpWebResponse PostForm(HttpWebRequest request, string userAgent, string contentType, byte[] formData)
    {
        if (request == null)
            throw new NullReferenceException("request is not a http request");

        request.Method = "POST";
        request.ContentType = contentType;
        request.UserAgent = userAgent;
        request.CookieContainer = new CookieContainer();
        // A null formData throws here.
        request.ContentLength = formData.Length;

        request.PreAuthenticate = true;
        request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;

        // The Authorization header is added only for https URIs.
        if (request.RequestUri.Scheme == Uri.UriSchemeHttps)
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(
                System.Text.Encoding.Default.GetBytes("username" + ":" + "password")));  // basic authentication, only over https

        using (var stream = request.GetRequestStream())
        {
            stream.Write(formData, 0, formData.Length);
            stream.Close();
        }
        // The 'as' cast gives null if the response is not an HttpWebResponse.
        return request.GetResponse() as HttpWebResponse;
    }

}
