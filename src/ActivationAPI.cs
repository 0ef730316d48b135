/*
 * Talks HTTP to the activation server (a purchase check) for UIActivatingHero, on the same object.
 * The server's address is the ACTIVATION_URL setting (default http://127.0.0.1:8765/).
 *   POST <url>token   {"code", "heroID", "directCode"} -> {"data", "token"}  => tokenDelegate
 *   POST <url>confirm {"token"}                          -> 2xx                => activationDelegate
 * A refusal ({"error": message} with a non-2xx status), an unreadable answer or an unreachable
 * server becomes an FNError. Requests run on a worker thread; the delegates are called on the
 * main thread from a coroutine.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;

public class ActivationAPI : MonoBehaviour
{
    /// <summary>
    /// error is null only when the answer held both data and token as strings. After a transport or
    /// server error, both strings are null.
    /// </summary>
    public delegate void TokenDelegate(FNError error, string data, string token);
    public delegate void ActivationDelegate(FNError error);

    public TokenDelegate tokenDelegate;
    public ActivationDelegate activationDelegate;

    private const string kDefaultURL = "http://127.0.0.1:8765/";

    /// <summary>
    /// Shared between the worker thread and a coroutine. The worker writes answer or error and sets
    /// the volatile done flag last, so the coroutine reads them only once the result is complete.
    /// </summary>
    private class Request
    {
        public volatile bool done;
        public JsonData answer;
        public FNError error;
    }

    public void GetActivationTokenWithQRCode(string code, string heroID, bool directCode)
    {
        JsonData body = new JsonData();
        body["code"] = code;
        body["heroID"] = heroID;
        body["directCode"] = directCode;
        // The request starts at once on a worker thread. The coroutine then checks for its end
        // once a frame and calls the delegate on the main thread.
        StartCoroutine(TokenRequest(Send("token", body)));
    }

    public void ConfirmActivationWithToken(string token)
    {
        JsonData body = new JsonData();
        body["token"] = token;
        StartCoroutine(ConfirmRequest(Send("confirm", body)));
    }

    private IEnumerator TokenRequest(Request request)
    {
        while (!request.done)
        {
            yield return null;
        }
        FNError error = request.error;
        string data = null, token = null;
        if (error == null)
        {
            data = StringField(request.answer, "data");
            token = StringField(request.answer, "token");
            // A 2xx answer that is not an object with string data and token still counts as a
            // failure.
            if (data == null || token == null)
            {
                error = new FNError("激活服务器的应答无法识别");
            }
        }
        if (tokenDelegate != null)
        {
            tokenDelegate(error, data, token);
        }
    }

    private IEnumerator ConfirmRequest(Request request)
    {
        while (!request.done)
        {
            yield return null;
        }
        if (activationDelegate != null)
        {
            activationDelegate(request.error);
        }
    }

    /// <summary>
    /// Returns null for a null answer, a non-object, a missing key or a non-string value, so
    /// callers test a single result.
    /// </summary>
    private static string StringField(JsonData json, string key)
    {
        if (json != null && json.IsObject && json.Keys.Contains(key) && json[key] != null && json[key].IsString)
        {
            return (string)json[key];
        }
        return null;
    }

    private static Request Send(string path, JsonData body)
    {
        // The setting is read on each request, so a changed ACTIVATION_URL applies from the next
        // call.
        string url = Environment.GetEnvironmentVariable("ACTIVATION_URL");
        if (string.IsNullOrEmpty(url))
        {
            url = kDefaultURL;
        }
        // Trailing slashes are trimmed first, so a base with or without a final slash gives
        // base/token.
        url = url.TrimEnd('/') + "/" + path;
        byte[] bytes = Encoding.UTF8.GetBytes(body.ToJson());

        Request request = new Request();
        // The thread pool runs the blocking HTTP call off the main thread, so frames keep running
        // while it waits.
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                request.answer = Post(url, bytes);
            }
            catch (WebException e)
            {
                Debug.LogWarning("Activation request " + url + ": " + e.Message);
                // HttpWebRequest throws WebException for a non-2xx status, with the response
                // attached. No response means the server was not reached or the call timed out. A
                // refusal's error field becomes the message, else the status code is shown.
                HttpWebResponse response = e.Response as HttpWebResponse;
                request.error = new FNError(response == null ? "无法连接激活服务器，请检查网络"
                    : StringField(ReadAnswer(response), "error") ?? ("激活失败（" + (int)response.StatusCode + "）"));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                request.error = new FNError("激活请求出错了，请重试");
            }
            // Set on every path, so the waiting coroutine always ends.
            request.done = true;
        });
        return request;
    }

    private static JsonData Post(string url, byte[] bytes)
    {
        HttpWebRequest web = (HttpWebRequest)WebRequest.Create(url);
        web.Method = "POST";
        web.ContentType = "application/json; charset=utf-8";
        // The timeout is in milliseconds: 15 seconds.
        web.Timeout = 15000;
        web.ContentLength = bytes.Length;
        using (Stream s = web.GetRequestStream())
        {
            s.Write(bytes, 0, bytes.Length);
        }
        return ReadAnswer((HttpWebResponse)web.GetResponse());
    }

    // The answer's JSON, or null where it is none.
    private static JsonData ReadAnswer(HttpWebResponse response)
    {
        try
        {
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // Reading or parsing failures, including an empty or non-JSON body, return null
                // instead of throwing. The using blocks dispose the response either way.
                return JsonMapper.ToObject(reader.ReadToEnd());
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
