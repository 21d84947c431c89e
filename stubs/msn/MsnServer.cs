// Stand-in for the MSN Messenger servers, not the real service. On 127.0.0.1 it plays the
// notification server (VER, CVR, then USR ... TWN I is accepted at once with USR OK, with no
// passport challenge) and a switchboard: after the login it invites the bot with RNG to one chat
// with one contact, answers ANS, delivers the contact's messages and keeps the bodies the bot
// sends back. Lengths in MSG lines count UTF-8 bytes, as in the protocol.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MsnStandIn
{
    public class MsnServer
    {
        /// <summary>The switchboard session ID the bot gets in RNG (its OnMessage session).</summary>
        public const string SessionId = "11752013";
        public const string ContactEmail = "contact@example.com";
        const string ContactName = "Contact";
        const string Cookie = "849102291.520491932";

        int port;
        TcpListener notification;
        TcpListener switchboard;
        NetworkStream chat;
        List<string> pending = new List<string>();
        List<string> received = new List<string>();
        List<TcpClient> clients = new List<TcpClient>();
        object gate = new object();

        /// <summary>Raised on a server thread with the body of each message the bot sends.</summary>
        public event Action<string> MessageFromBot;

        public MsnServer(int port)
        {
            this.port = port;
        }

        public void Start()
        {
            notification = new TcpListener(IPAddress.Loopback, port);
            switchboard = new TcpListener(IPAddress.Loopback, 0);
            notification.Start();
            switchboard.Start();
            Run(delegate { Accept(notification, ServeNotification); });
            Run(delegate { Accept(switchboard, ServeSwitchboard); });
        }

        /// <summary>
        /// Tells the bot the contact left (BYE), which ends its switchboard session, then closes
        /// every connection.
        /// </summary>
        public void Stop()
        {
            notification.Stop();
            switchboard.Stop();
            lock (gate)
            {
                if (chat != null)
                    Write(chat, "BYE " + ContactEmail + "\r\n");
                chat = null;
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        /// <summary>Closes the switchboard connection without a BYE, as when it drops.</summary>
        public void DropSwitchboard()
        {
            lock (gate)
            {
                chat.Close();
                chat = null;
            }
        }

        /// <summary>
        /// Sends text to the bot as a message from the contact. Before the bot has joined the
        /// switchboard, it is kept and sent when the bot joins.
        /// </summary>
        public void SendFromContact(string text)
        {
            lock (gate)
            {
                if (chat == null)
                    pending.Add(text);
                else
                    WriteMessage(chat, text);
            }
        }

        /// <summary>The bodies the bot has sent so far, in order.</summary>
        public string[] ReceivedMessages
        {
            get
            {
                lock (gate)
                    return received.ToArray();
            }
        }

        /// <summary>
        /// Waits up to timeoutMs for a body the bot sent (now or earlier) that matches, and
        /// returns the first such body, or null when none came in time.
        /// </summary>
        public string WaitForMessage(Predicate<string> match, int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (gate)
            {
                while (true)
                {
                    foreach (string body in received)
                    {
                        if (match(body))
                            return body;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return null;
                    Monitor.Wait(gate, left);
                }
            }
        }

        void ServeNotification(NetworkStream s)
        {
            string line;
            while ((line = ReadLine(s)) != null)
            {
                string[] t = line.Split(' ');
                if (t[0] == "VER")
                    Write(s, "VER " + t[1] + " MSNP11 MSNP10 CVR0\r\n");
                else if (t[0] == "CVR")
                    Write(s, "CVR " + t[1] + " 7.0.0777 7.0.0777 7.0.0777 http://127.0.0.1/ http://127.0.0.1/\r\n");
                else if (t[0] == "USR" && t.Length > 4)
                {
                    int sbPort = ((IPEndPoint)switchboard.LocalEndpoint).Port;
                    Write(s, "USR " + t[1] + " OK " + t[4] + " 1 0\r\n");
                    Write(s, "RNG " + SessionId + " 127.0.0.1:" + sbPort + " CKI " + Cookie + " " + ContactEmail + " " + ContactName + "\r\n");
                }
            }
        }

        void ServeSwitchboard(NetworkStream s)
        {
            string line;
            while ((line = ReadLine(s)) != null)
            {
                string[] t = line.Split(' ');
                if (t[0] == "ANS")
                {
                    lock (gate)
                    {
                        Write(s, "IRO " + t[1] + " 1 1 " + ContactEmail + " " + ContactName + "\r\n");
                        Write(s, "ANS " + t[1] + " OK\r\n");
                        chat = s;
                        foreach (string text in pending)
                            WriteMessage(s, text);
                        pending.Clear();
                    }
                }
                else if (t[0] == "MSG" && t.Length > 3)
                {
                    string payload = Encoding.UTF8.GetString(ReadBytes(s, Convert.ToInt32(t[3])));
                    string body = payload.Substring(payload.IndexOf("\r\n\r\n") + 4);
                    lock (gate)
                    {
                        received.Add(body);
                        Monitor.PulseAll(gate);
                    }
                    if (MessageFromBot != null)
                        MessageFromBot(body);
                }
            }
        }

        void WriteMessage(NetworkStream s, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes("MIME-Version: 1.0\r\nContent-Type: text/plain; charset=UTF-8\r\nX-MMS-IM-Format: FN=Arial; EF=; CO=0; CS=0; PF=22\r\n\r\n" + text);
            Write(s, "MSG " + ContactEmail + " " + ContactName + " " + payload.Length + "\r\n");
            s.Write(payload, 0, payload.Length);
        }

        void Accept(TcpListener listener, Action<NetworkStream> serve)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // stopped
                }
                lock (gate)
                    clients.Add(client);
                Run(delegate
                {
                    try
                    {
                        serve(client.GetStream());
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                        // the connection was closed
                    }
                    client.Close();
                });
            }
        }

        static void Run(ThreadStart work)
        {
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }

        static void Write(NetworkStream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Reads one line ending in LF (a CR before it is dropped); null at the end.</summary>
        static string ReadLine(NetworkStream s)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = s.ReadByte()) != '\n')
            {
                if (b == -1)
                    return null;
                bytes.Add((byte)b);
            }
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r')
                bytes.RemoveAt(bytes.Count - 1);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static byte[] ReadBytes(NetworkStream s, int count)
        {
            byte[] bytes = new byte[count];
            int done = 0;
            while (done < count)
            {
                int read = s.Read(bytes, done, count - done);
                if (read <= 0)
                    throw new System.IO.IOException("connection closed");
                done += read;
            }
            return bytes;
        }
    }
}
