/*
 * Tests the window ad end to end and by rule. AdServerProcess starts a local ad server as a child
 * dotnet process and collects its standard output. Tests poll that output to see which requests
 * arrived. WindowAdTests run the game host, pointing the ads API at the local server through
 * UNITY_URL_MAP. WindowAdRuleTests instead feed hand-built server answers straight to CB_FetchAD
 * inside the game.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The ads web server stand-in on a free loopback port, for as long as a test needs it.</summary>
public sealed class AdServerProcess : IDisposable
{
    public readonly int Port;
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();

    public AdServerProcess(int offerId = 7)
    {
        // Binding port 0 makes the OS pick a free loopback port. The listener is stopped so the
        // server process can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "AdServer.dll") + "\" --no-stdin --port " + Port)
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        // The server reads the offer id it serves from this variable; the tests expect 7 by
        // default.
        psi.Environment["ADSERVER_OFFER_ID"] = offerId.ToString();
        process = Process.Start(psi);
        // Output lines arrive on a background thread, so appending here and reading through Output
        // lock the same builder.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        // Blocks for up to ten seconds until the server reports it is listening, so requests are
        // not sent too early.
        WaitFor("listening");
    }

    /// <summary>
    /// A "from=to" pair that redirects the public API base to the same path on the local server.
    /// </summary>
    public string UrlMap => "https://ads-api.example/v1=http://127.0.0.1:" + Port + "/v1";

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>Waits up to ten seconds for the server to print the text.</summary>
    public bool WaitFor(string text)
    {
        // 100 polls of 100 ms give the ten seconds. The text is searched in all output so far, so
        // it also matches earlier lines.
        for (int i = 0; i < 100 && !Output.Contains(text); i++) Thread.Sleep(100);
        return Output.Contains(text);
    }

    public void Dispose() => process.Kill();
}

/// <summary>The window ad is fetched, downloaded, kept, shown and reported.</summary>
public class WindowAdTests
{
    /// <summary>
    /// Save data with levels 1 to 29 archived and CurrLevel 30, loaded by every host run.
    /// </summary>
    const string Level29Done = "{\"CurrLevel\":30,\"ArchLevels\":[1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29]}";

    [Fact]
    public void TheFetchedOfferIsSavedShownReportedAndKeptAcrossRuns()
    {
        using var server = new AdServerProcess();
        var host = new HostRun(Level29Done);
        host.Env["UNITY_URL_MAP"] = server.UrlMap;

        var first = host.Run("screen");
        Assert.Contains("miniAds/SmallAd: [] (button)", HostRun.LastScreen(first));
        Assert.True(server.WaitFor("creative 7"));
        Assert.True(File.Exists(Path.Combine(host.DataDir, "ad_video.mp4")));

        // A second run of the same host, reusing the data directory where the first run saved the
        // video.
        var second = host.Run("screen;click GamePanel/miniAds/SmallAd;wait 0.1");
        Assert.Contains("miniAds/SmallAd: [] (video " + Path.Combine(host.DataDir, "ad_video.mp4") + ") (button)", HostRun.LastScreen(second));
        Assert.Contains("OpenURL: https://promo.example/click?o=7", second);
        Assert.True(server.WaitFor("click offer=7 package=com.example.game type=application/json"));
        Assert.Contains("impression offer=7 package=com.example.game type=application/json", server.Output);
        // Exactly one "creative 7" line shows the second run reused the kept file instead of
        // downloading it again.
        Assert.Equal(1, server.Output.Split("creative 7").Length - 1);
    }

    [Fact]
    public void AnUnknownPackageIsLoggedAndOfflineNothingIsSent()
    {
        using var server = new AdServerProcess();
        var host = new HostRun(Level29Done);
        host.Env["UNITY_URL_MAP"] = server.UrlMap;
        var output = host.Run("screen", "--bundle com.example.unknown");
        Assert.Contains("AD Pull Abnormal:  unknown package", output);
        Assert.Contains("miniAds/SmallAd: [] (button)", HostRun.LastScreen(output));

        // The output length marks everything sent so far; the offline run must add nothing after
        // it.
        var reported = server.Output.Length;
        var offline = new HostRun(Level29Done);
        offline.Env["UNITY_URL_MAP"] = server.UrlMap;
        offline.Env["UNITY_OFFLINE"] = "1";
        Assert.Contains("miniAds/SmallAd: [] (button)", HostRun.LastScreen(offline.Run("screen;click GamePanel/miniAds/SmallAd")));
        // Leaves time for any late request to reach the server before the length is compared.
        Thread.Sleep(300);
        Assert.Equal(reported, server.Output.Length);
    }
}

/// <summary>How the window ad reads the server's answer, and where it sends.</summary>
[Collection("game")]
public class WindowAdRuleTests
{
    [Fact]
    public void AnOfferIsDownloadedOnlyWhenItsIdIsNewOrItsFileIsGone()
    {
        Game.Fresh();
        using var server = new AdServerProcess();
        var manager = Singleton.Instance.m_SmallAdMgr;
        var ad = manager.m_WindowAD;
        string Offer(int id) => "{\"code\":200,\"msg\":\"ok\",\"offers\":[{\"offer_id\":" + id + ",\"offer_name\":\"n" + id
            + "\",\"click_url\":\"c\",\"creative_url\":\"http://127.0.0.1:" + server.Port + "/v1/creative/" + id + ".mp4\"}]}";
        // Removing the kept file and the in-memory offer makes the first offer count as new.
        File.Delete(manager.m_DownLoadLogic._filePath);
        ad._networkADInfo = null;

        // A non-200 code and an empty offer list must both leave no offer set.
        ad.CB_FetchAD("{\"code\":400,\"msg\":\"no\",\"offers\":[]}");
        ad.CB_FetchAD("{\"code\":200,\"msg\":\"ok\",\"offers\":[]}");
        Assert.Null(ad._networkADInfo);

        ad.CB_FetchAD(Offer(5));
        Game.Run(0.1f);
        Assert.True(server.WaitFor("creative 5"));
        Assert.Equal(5, manager.GetSaveNetData().offer_id);
        // Once downloaded, creative_url points to the local file instead of the server URL.
        Assert.Equal(manager.m_DownLoadLogic._filePath, ad._networkADInfo.creative_url);

        ad.CB_FetchAD(Offer(5));
        Game.Run(0.1f);
        Assert.Equal("n5", manager.GetSaveNetData().offer_name);
        ad.CB_FetchAD(Offer(6));
        Game.Run(0.1f);
        Assert.True(server.WaitFor("creative 6"));
        Assert.Equal(6, manager.GetSaveNetData().offer_id);
        Assert.Equal(1, server.Output.Split("creative 5").Length - 1);
    }
}
