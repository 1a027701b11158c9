// Stand-in for the vendor's feedback and usage server (XML.aspx?Task=..., the address fixed in Tools.cs)
// that Tools.Feedback, Track, TrackError, TrackConvert and TrackAddConversion call. Used as the HTTP
// proxy of Tools.CreateWebRequest (settings OverrideProxy, ProxyAddress, ProxyPort), it takes every
// request on 127.0.0.1, appends its method and decoded query and form fields to a log file as one
// line, and answers 200 with an empty body.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PeldeLia.Stubs
{
    public class FeedbackServer
    {
        private TcpListener MyListener;
        private string MyLogPath;

        public FeedbackServer(int NewPort, string NewLogPath)
        {
            MyListener = new TcpListener(IPAddress.Loopback, NewPort);
            MyLogPath = NewLogPath;
        }

        /// <summary>The port listened on; with port 0 given, the free one picked by Start.</summary>
        public int Port
        {
            get
            {
                return ((IPEndPoint)MyListener.LocalEndpoint).Port;
            }
        }

        public void Start()
        {
            MyListener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            MyListener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient Client = MyListener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(Serve, Client);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(object State)
        {
            using (TcpClient Client = (TcpClient)State)
            try
            {
                NetworkStream Str = Client.GetStream();
                string Head = ReadHead(Str);
                string[] Lines = Head.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                string[] Request = Lines[0].Split(' ');
                int Length = 0;
                for (int I = 1; I < Lines.Length; I++)
                {
                    string Line = Lines[I].ToLowerInvariant();
                    if (Line.StartsWith("content-length:"))
                    {
                        Length = int.Parse(Line.Substring(15).Trim());
                    }
                    else if (Line.StartsWith("expect:") && Line.Contains("100-continue"))
                    {
                        Write(Str, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                }
                byte[] Body = new byte[Length];
                for (int Read = 0; Read < Length; )
                {
                    int N = Str.Read(Body, Read, Length - Read);
                    if (N <= 0) break;
                    Read += N;
                }

                // With a proxy the target is the absolute URL; without one it starts at the path.
                string Target = Request.Length > 1 ? Request[1] : "";
                int Q = Target.IndexOf('?');
                StringBuilder Sb = new StringBuilder(DateTime.Now.ToString("s") + " " + Request[0]);
                AddFields(Sb, Q < 0 ? "" : Target.Substring(Q + 1));
                AddFields(Sb, Encoding.UTF8.GetString(Body));
                lock (this)
                {
                    File.AppendAllText(MyLogPath, Sb.ToString() + Environment.NewLine);
                }
                Write(Str, "HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            }
            catch (IOException)
            {
                // The client went away; nothing to answer.
            }
        }

        private static string ReadHead(NetworkStream Str)
        {
            StringBuilder Sb = new StringBuilder();
            int B;
            while ((B = Str.ReadByte()) >= 0)
            {
                Sb.Append((char)B);
                if (Sb.Length >= 4 && Sb.ToString(Sb.Length - 4, 4) == "\r\n\r\n") break;
            }
            return Sb.ToString();
        }

        private static void AddFields(StringBuilder Sb, string Form)
        {
            foreach (string Pair in Form.Split('&'))
            {
                if (Pair.Length == 0) continue;
                int Eq = Pair.IndexOf('=');
                string Name = WebUtility.UrlDecode(Eq < 0 ? Pair : Pair.Substring(0, Eq));
                string Value = Eq < 0 ? "" : WebUtility.UrlDecode(Pair.Substring(Eq + 1));
                Sb.Append(" " + Name + "=" + Value.Replace("\r", "\\r").Replace("\n", "\\n"));
            }
        }

        private static void Write(NetworkStream Str, string Text)
        {
            byte[] Data = Encoding.ASCII.GetBytes(Text);
            Str.Write(Data, 0, Data.Length);
        }

        /// <summary>FeedbackServer.exe [port, default 8087] [log file, default feedback.log]</summary>
        public static void Main(string[] Args)
        {
            FeedbackServer Server = new FeedbackServer(Args.Length > 0 ? int.Parse(Args[0]) : 8087,
                Path.GetFullPath(Args.Length > 1 ? Args[1] : "feedback.log"));
            Server.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + Server.Port + ", logging to " + Server.MyLogPath);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
