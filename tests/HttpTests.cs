/*
 * Tests the toolkit's HTTP helpers against a small HttpListener server on the loopback address.
 * They cover text downloads by GET and POST, status codes, Basic login from settings, connection
 * checks, the file cache, the image cache and app-wide notices from download threads. Each Server
 * takes a free port, counts requests in Hits and answers from a delegate on a background thread
 * until it is disposed. The constructor resets the proxy and login overrides in the settings, and
 * Dispose clears the login override again, so one test's settings don't reach the next.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PeldeLia;
using PeldeLia.Utilities;
using Xunit;

public class HttpTests : IDisposable
{
    /// <summary>
    /// A web server on 127.0.0.1 that answers every request with Answer's bytes.
    /// </summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener Listener = new HttpListener();
        public readonly string Url;
        /// <summary>
        /// Incremented with Interlocked on the listener thread, and read by the test after its
        /// requests have finished.
        /// </summary>
        public int Hits;

        public Server(Func<HttpListenerContext, byte[]> Answer, AuthenticationSchemes Scheme = AuthenticationSchemes.Anonymous)
        {
            // The port comes from FreePort, which releases it just before the listener binds it
            // here.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            Listener.Prefixes.Add(Url);
            Listener.AuthenticationSchemes = Scheme;
            Listener.Start();
            // Requests are handled one at a time on a background thread, so the test process can
            // still end while GetContext is waiting.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Blocks until a request arrives. Once Dispose closes the listener, this
                        // call throws, and the catch below ends the loop.
                        HttpListenerContext Context = Listener.GetContext();
                        Interlocked.Increment(ref Hits);
                        byte[] Body = Answer(Context);
                        // The content length is set from the body before writing, so the client is
                        // told the exact byte count.
                        Context.Response.ContentLength64 = Body.Length;
                        Context.Response.OutputStream.Write(Body, 0, Body.Length);
                        Context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Listener.Close();
        }
    }

    internal static int FreePort()
    {
        // Binding port 0 makes the system pick a free loopback port. The port is read and the
        // listener stopped so that the caller can bind it.
        var Free = new TcpListener(IPAddress.Loopback, 0);
        Free.Start();
        int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
        Free.Stop();
        return Port;
    }

    static byte[] Utf8(string Text) => Encoding.UTF8.GetBytes(Text);

    /// <summary>
    /// Reads the request body as text, decoded as UTF-8, the StreamReader default.
    /// </summary>
    static string Read(HttpListenerRequest Request) => new StreamReader(Request.InputStream).ReadToEnd();

    public HttpTests()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaHttpTest";
        SoftwareSettings.SetBoolean("OverrideProxy", false);
        SoftwareSettings.SetBoolean("OverrideAuth", false);
    }

    public void Dispose()
    {
        SoftwareSettings.SetBoolean("OverrideAuth", false);
    }

    [Fact]
    public void DownloadTextGetsAndPosts()
    {
        using (var Web = new Server(C =>
        {
            string Path = C.Request.Url.AbsolutePath;
            if (Path == "/fail") C.Response.StatusCode = 500;
            // /long returns 127 ASCII letters and then a two-byte ü, which puts its bytes at
            // positions 128 and 129. Every other path echoes the method, the path with its query,
            // the content type and the body.
            return Utf8(Path == "/long" ? new string('a', 127) + "ü"
                : C.Request.HttpMethod + " " + C.Request.Url.PathAndQuery + " " + C.Request.ContentType + " " + Read(C.Request));
        }))
        {
            Assert.Equal(new string('a', 127) + "ü", Tools.DownloadText(Web.Url + "long"));
            // A GET sends no content type and no body, which leaves two trailing spaces.
            Assert.Equal("GET /page?q=1  ", Tools.DownloadText(Web.Url + "page?q=1"));
            // A POST with a body gets the form content type, and its non-ASCII text arrives as
            // UTF-8.
            Assert.Equal("POST /form application/x-www-form-urlencoded a=Grüße", Tools.DownloadText(Web.Url + "form", "POST", "a=Grüße"));
            Assert.True(Tools.DownloadText(Web.Url + "s", "GET", null, out int Status).StartsWith("GET /s"));
            Assert.Equal(200, Status);
            // A 500 answer throws, but Status is still set before the throw, here to 500.
            Assert.ThrowsAny<Exception>(() => Tools.DownloadText(Web.Url + "fail", "GET", null, out Status));
            Assert.Equal(500, Status);
        }
    }

    [Fact]
    public void LoginFromSettingsAnswersTheServersChallenge()
    {
        // The listener requires Basic credentials, and each answer echoes the name and password
        // the client sent, taken from AuthUsername and AuthPassword.
        using (var Web = new Server(C => Utf8(C.User.Identity.Name + ":" + ((HttpListenerBasicIdentity)C.User.Identity).Password), AuthenticationSchemes.Basic))
        {
            SoftwareSettings.SetBoolean("OverrideAuth", true);
            SoftwareSettings.SetString("AuthUsername", "ann");
            SoftwareSettings.SetString("AuthPassword", "secret");
            Assert.Equal("ann:secret", Tools.DownloadText(Web.Url));
        }
    }

    [Fact]
    public void NothingListeningFailsDownloadAndConnectionCheck()
    {
        string Url = "http://127.0.0.1:" + FreePort() + "/";
        Assert.ThrowsAny<Exception>(() => Tools.DownloadText(Url));
        int Status = 0;
        Assert.ThrowsAny<Exception>(() => Tools.DownloadText(Url, "GET", null, out Status));
        // With no response at all, Status is still set, to 404.
        Assert.Equal(404, Status);
        string Error = null;
        // A failed check fills Error with a message; the same variable is then reused for the
        // successful check.
        Assert.False(Tools.InternetCheckConnection(Url, false, ref Error));
        Assert.False(string.IsNullOrEmpty(Error));
        using (var Web = new Server(C => Utf8("up")))
            Assert.True(Tools.InternetCheckConnection(Web.Url, false, ref Error));
    }

    static CacheDownload Download(string Url)
    {
        string Error = null;
        // The first Get for an unseen URL returns null and starts a background download. GetStatus
        // then tracks that download, and the loop waits up to about 5 s for Success or Failed.
        Assert.Null(HCCache.Get(Url, ref Error));
        CacheDownload Status = HCCache.GetStatus(Url);
        for (int I = 0; I < 100 && !Status.Success && !Status.Failed; I++)
            Thread.Sleep(50);
        Assert.True(Status.Success, Status.Error);
        return Status;
    }

    [Fact]
    public void CacheDownloadsOnceThenReturnsTheFile()
    {
        using (var Web = new Server(C => Utf8("cached text")))
        {
            // A fresh GUID path keeps a file cached by an earlier run from being found.
            string Url = Web.Url + Guid.NewGuid().ToString("N") + ".txt";
            string Error = null;
            CacheDownload Status = Download(Url);
            try
            {
                string File = HCCache.Get(Url, ref Error);
                Assert.Equal(Status.Filename, File);
                Assert.Equal("cached text", System.IO.File.ReadAllText(File));
                Assert.Equal(File, HCCache.Get(Url, ref Error));
                // Only one request reached the server: the second and third Get both return the
                // cached file.
                Assert.Equal(1, Web.Hits);
            }
            finally
            {
                System.IO.File.Delete(Status.Filename);
            }
        }
    }

    [Fact]
    public void LongUrlsThatDifferInTheShortenedPartAreCachedApart()
    {
        using (var Web = new Server(C => Utf8(C.Request.Url.AbsolutePath)))
        {
            // The server root plus 99 letters, long enough for the cache to shorten the file name.
            string Long = Web.Url + new string('a', 99);
            // Differs 39 characters from the end, inside the part of the file name that is shortened.
            string Other = Long.Substring(0, Long.Length - 39) + "b" + Long.Substring(Long.Length - 38);
            CacheDownload First = Download(Long + ".txt"), Second = null;
            try
            {
                Second = Download(Other + ".txt");
                // The file holds the second URL's echoed path, so this download was not served
                // from the first URL's entry.
                Assert.Equal(new Uri(Other).AbsolutePath + ".txt", File.ReadAllText(Second.Filename));
            }
            finally
            {
                File.Delete(First.Filename);
                if (Second != null) File.Delete(Second.Filename);
            }
        }
    }

    [Fact]
    public void RemoteImageArrivesAfterItsLoadedNotice()
    {
        byte[] Png;
        using (var Image = new System.Drawing.Bitmap(3, 2))
        using (var Stream = new MemoryStream())
        {
            // A 3 by 2 PNG made in memory and served for every request.
            Image.Save(Stream, System.Drawing.Imaging.ImageFormat.Png);
            Png = Stream.ToArray();
        }
        using (var Web = new Server(C => Png))
        {
            string Url = Web.Url + "a.png";
            var Loaded = new ManualResetEvent(false);
            // Only the notice for this URL sets the event, because other loads may report through
            // the same shared event.
            VString Handler = Name => { if (Name == Url) Loaded.Set(); };
            ImageCache.OnImageLoaded += Handler;
            try
            {
                // The first GetImage returns null and loads in the background; the second call,
                // made after the notice, returns the image.
                Assert.Null(ImageCache.GetImage(Url, CacheTypes.Temp));
                Assert.True(Loaded.WaitOne(10000));
                HCImage Image = ImageCache.GetImage(Url, CacheTypes.Temp);
                Assert.Equal(3, Image.Width);
                Assert.Equal(1, Web.Hits);
            }
            finally
            {
                ImageCache.OnImageLoaded -= Handler;
                // Empties the temporary cache so later tests start without this image.
                ImageCache.ClearTemp();
            }
        }
    }

    [Fact]
    public void DownloadOnAThreadIsAnnouncedAppWide()
    {
        using (var Web = new Server(C => Utf8("news")))
        {
            var Got = new ManualResetEvent(false);
            string Text = null;
            VObjectString Handler = (Sender, Value) => { Text = Value; Got.Set(); };
            GlobalChange.OnThreadValueChanged += Handler;
            try
            {
                // The download runs on an HCSafeThread, and ChangeThreadValue raises
                // OnThreadValueChanged, whose handler lets the test wait up to 10 s.
                HCSafeThread.Start(Url => GlobalChange.ChangeThreadValue(null, Tools.DownloadText((string)Url)), Web.Url);
                Assert.True(Got.WaitOne(10000));
                Assert.Equal("news", Text);
            }
            finally
            {
                GlobalChange.OnThreadValueChanged -= Handler;
            }
        }
    }
}
