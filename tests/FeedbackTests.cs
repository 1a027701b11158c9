/*
 * Sends feedback and tracking requests through a FeedbackServer set up as the HTTP proxy, then
 * reads the server's log to check what arrived. WithServer starts the server, points the proxy
 * settings at its port and runs the test with the log path. Afterwards it stops the server, turns
 * the proxy override off and deletes the log, so these settings don't reach other tests.
 */
using System.IO;
using System.Threading;
using PeldeLia;
using PeldeLia.Stubs;
using Xunit;

// Runs against stubs/FeedbackServer, reached as the proxy of Tools.CreateWebRequest.
public class FeedbackTests
{
    static void UseProxy(int Port)
    {
        SoftwareSettings.SetBoolean("OverrideProxy", true);
        SoftwareSettings.SetString("ProxyAddress", "http://127.0.0.1");
        SoftwareSettings.SetInteger("ProxyPort", Port);
    }

    static string ReadLog(string Path, string Wanted)
    {
        // Track sends on a thread of its own, so its line may come a little later.
        string Text = "";
        // Polls up to 100 times, 50 ms apart, for about 5 s in all. The log is reopened on each
        // pass with FileShare.ReadWrite so it can be read while the server may still hold it open.
        // The text is returned even if Wanted never shows, so the caller's assertion reports the
        // failure.
        for (int I = 0; I < 100 && !Text.Contains(Wanted); I++)
        {
            Thread.Sleep(50);
            using (var Str = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Text = new StreamReader(Str).ReadToEnd();
        }
        return Text;
    }

    static void WithServer(System.Action<string> Run)
    {
        string Log = Path.GetTempFileName();
        // 0 is passed as the port, and the port the server actually uses is read back from
        // Server.Port.
        var Server = new FeedbackServer(0, Log);
        Server.Start();
        try
        {
            UseProxy(Server.Port);
            Run(Log);
        }
        finally
        {
            Server.Stop();
            SoftwareSettings.SetBoolean("OverrideProxy", false);
            File.Delete(Log);
        }
    }

    [Fact]
    public void FeedbackWithDetailsReachesTheServer()
    {
        WithServer(Log =>
        {
            // The null first argument is accepted. The true result and the logged POST line show
            // that the message and the details were sent.
            Assert.True(Tools.Feedback(null, "hello", "details"));
            string Text = ReadLog(Log, "Task=Feedback");
            Assert.Contains("POST Task=Feedback Message=hello Account=", Text);
            Assert.Contains(" Details=details", Text);
            // A null details value is sent too, and the wait is for this message's own line.
            Assert.True(Tools.Feedback(null, "bare", null));
            Assert.Contains("Message=bare", ReadLog(Log, "Message=bare"));
        });
    }

    [Fact]
    public void TrackReachesTheServer()
    {
        WithServer(Log =>
        {
            Tools.Track("Page");
            Assert.Matches("GET Task=Track Page=.*&T=Page Software=", ReadLog(Log, "T=Page"));
        });
    }

    [Fact]
    public void FeedbackFailsWithNothingOnTheProxyPort()
    {
        // FreePort hands back a port it has just released, so nothing answers there and Feedback
        // must return false rather than throw.
        UseProxy(HttpTests.FreePort());
        try
        {
            Assert.False(Tools.Feedback(null, "hello", "details"));
        }
        finally
        {
            SoftwareSettings.SetBoolean("OverrideProxy", false);
        }
    }
}
