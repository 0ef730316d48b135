/*
 * Drives QR activation end to end: each test points ACTIVATION_URL at a local HTTP server on a
 * free port, taps from the Heroes gallery into the ActivatingHero scanner, puts a QR image before
 * the stub camera and runs frames until the UI reacts. One test runs the Python server script and
 * expects its refusal alert, then a local rejection of a code-less link and the way back to
 * Heroes. The other serves a canned answer from an HttpListener thread and expects a saved record
 * and the hero panel. Both clear the variable and stop their server in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SoltaRen;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 5: hero activation by QR code, against the activation server at ACTIVATION_URL.</summary>
public class ActivationTests : GameTest
{
    static readonly string data = Path.Combine(Application.dataPath, "tests", "data");

    /// <summary>
    /// Binding port 0 lets the OS choose an unused loopback port; the number is read and the
    /// listener released so the server under test can bind it.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>From LvBu's details to the scanner, the camera then showing the QR image.</summary>
    static void ScanFromDetails(string image)
    {
        LoadScene("Heroes");
        HeroBigCard card = Array.Find(UnityEngine.Object.FindObjectsOfType<HeroBigCard>(), c => c.heroIndex == 1);
        if (card != null) Tap(card.gameObject); // else the gallery resumed the last hero shown, LvBu
        Tap("BtnActivateHero");
        // The scene change started by the button is checked only after one frame has run.
        PlayerLoop.RunFrame();
        Assert.Equal("ActivatingHero", SceneManager.GetActiveScene().name);
        Scan(image);
    }

    static void Scan(string image)
    {
        // The camera stub decodes the file at once; the following frame is the first in which the
        // scanner sees it as a new frame.
        WebCamTexture.SetImage(Path.Combine(data, image));
        PlayerLoop.RunFrame();
    }

    /// <summary>Runs frames in real time (the request goes over HTTP) until the condition holds.</summary>
    static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        // Polls for at most 20 seconds of wall time, sleeping 5 ms per frame so the HTTP reply can
        // arrive; the final assert fails the test if the condition still does not hold.
        while (!done() && clock.Elapsed.TotalSeconds < 20) { PlayerLoop.RunFrame(); Thread.Sleep(5); }
        Assert.True(done());
    }

    static string Alert()
    {
        DialogAlert d = UnityEngine.Object.FindObjectOfType<DialogAlert>();
        // The UnityEngine.Object truth test is false for null or destroyed, so null means no alert
        // is open.
        return d ? d.content.text : null;
    }

    [Fact]
    public void ScannedCodeIsRefusedByTheServerAndALinkWithoutCodeIsNoActivationCode()
    {
        int port = FreePort();
        var server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Application.dataPath, "stubs", "ActivationServer", "server.py") + "\" " + port)
            { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // Blocks until the script prints its first line, taken as the sign it is listening
            // before the URL is set.
            server.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("ACTIVATION_URL", "http://127.0.0.1:" + port + "/");
            ScanFromDetails("qr-code-ABC.png");
            Until(() => Alert() != null);
            Assert.Equal("激活码未通过购买验证，无法激活", Alert());

            Tap("BtnClose");
            // After the alert closes, scanning resumes: the scan line is shown again and its y
            // position changes within one frame.
            Assert.True(Find("ScanLine").activeInHierarchy);
            float y = Find("ScanLine").GetComponent<RectTransform>().anchoredPosition.y;
            PlayerLoop.RunFrame();
            Assert.NotEqual(y, Find("ScanLine").GetComponent<RectTransform>().anchoredPosition.y);

            Scan("qr-no-code.png");
            // Checked right after Scan's single frame with no waiting loop, so this rejection
            // needs no server round trip.
            Assert.Equal("不是可用的激活码", Alert());
            Tap("BtnClose");
            Tap("BtnBack");
            PlayerLoop.RunFrame();
            Assert.Equal("Heroes", SceneManager.GetActiveScene().name);
            Assert.False(Account.instance.IsHeroActivated(HeroInfoStore.instance.GetHeroWithHeroid("LvBu")));
        }
        finally
        {
            // In finally, so the server process stops and the URL is cleared even when an
            // assertion fails, keeping later tests off it.
            server.Kill();
            Environment.SetEnvironmentVariable("ACTIVATION_URL", null);
        }
    }

    [Fact]
    public void ServerThatSaysYesSavesTheRecordAndShowsTheHero()
    {
        // A test-made server answer: the content names the hero, the confirmation succeeds.
        int port = FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var serving = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    // Paths ending in token get JSON whose data field is itself a JSON string
                    // naming LvBu, plus a token; every other path gets an empty object.
                    string answer = context.Request.Url.AbsolutePath.EndsWith("token") ? "{\"data\":\"{\\\"heroID\\\":\\\"LvBu\\\"}\",\"token\":\"t1\"}" : "{}";
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
        }) { IsBackground = true };
        serving.Start();
        try
        {
            Environment.SetEnvironmentVariable("ACTIVATION_URL", "http://127.0.0.1:" + port + "/");
            ScanFromDetails("qr-bare-ABC.png");
            Until(() => GameObject.Find("GetHeroPanel") != null);
            Assert.Equal("HeroNames/LvBu", Find("HeroName").GetComponent<Image>().sprite.name);
            // Reload reads the saved records again, so the check sees what the activation wrote.
            Account.instance.Reload();
            Assert.True(Account.instance.IsHeroActivated(HeroInfoStore.instance.GetHeroWithHeroid("LvBu")));
        }
        finally
        {
            listener.Stop();
            Environment.SetEnvironmentVariable("ACTIVATION_URL", null);
        }
    }
}
