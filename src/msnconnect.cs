/*
 * Keeps a bot signed in to a messenger notification server and handles the chat sessions the
 * server invites it to. The constructor starts a background thread that runs a small state
 * machine: each pass either sends the next handshake command (VER, CVR, USR) or reads one line
 * into a shared buffer and hands it to HandleInput, which dispatches on the line's first token and
 * moves the state on. A USR TWN reply triggers a passport sign-in over TLS. An RNG invitation
 * creates an SBSession with its own connection and reader thread, kept in a static list that
 * SendMessage, CheckSBSession and the sessions themselves search by ID under a lock. Incoming chat
 * text reaches callers through the OnMessage event, and the writer, reader, socket, state and
 * transaction counter are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace RenriVex
{
    /// <summary>
    /// Signature of OnMessage: the switchboard session ID, the message body text, and a sender
    /// string.
    /// </summary>
    public delegate void MSNMessageEventHandler(string session, string message, string sender);

    /// <summary>
    /// Most connection state below is static, so it is shared across instances, and Mainclass
    /// points at the most recently constructed one.
    /// </summary>
    public class msnconnect : IDisposable
    {
        string bot_name = "SL BOT";
        /// <summary>
        /// Stores the credentials and display name, makes this the instance that sessions report to
        /// through Mainclass, and starts the connection thread at once, so sign-in begins before
        /// the constructor returns. The session list is created before the thread starts because
        /// RNG handling adds to it.
        /// </summary>
        public msnconnect(string email, string pass,string bot_name)
        {
            this.bot_name = bot_name;
            Mainclass = this;
            my_mail = email;
            my_pass = pass;
            SBSessions = new List<SBSession>();
            MainThread = new Thread(new ThreadStart(ServerThreadStart));
            
            MainThread.Start();
        }
        /// <summary>
        /// Clears the session list first, which session threads take as the signal to stop. It then
        /// aborts the connection thread and closes the shared streams and socket.
        /// </summary>
        ~msnconnect()
        {
            SBSessions = null;

            if (MainThread != null)
                MainThread.Abort();

            if (sw != null)
                sw.Close();

            if (sr != null)
                sr.Close();

            if (tcp != null)
                tcp.Close();

        }
        /// <summary>
        /// Text received on the notification connection and not yet consumed. ServerThreadStart
        /// appends each line without its line break, and HandleInput cuts commands off the front.
        /// </summary>
        private static string abuff = "";
        string my_pass = null;
        string my_mail = null;
        /// <summary>
        /// Session ID and auth token from the latest RNG invitation, handed to the new SBSession.
        /// </summary>
        string MSNBOX_name = "";
        string MSNBOX_auth = "";

        /// <summary>
        /// Notification server address, read from the MsnHost and MsnPort app settings with
        /// defaults. An XFR reply overwrites host and port before the redirect reconnects.
        /// </summary>
        string msgr_host = System.Configuration.ConfigurationManager.AppSettings["MsnHost"] ?? "messenger.hotmail.com";
        /// <summary>
        /// Ticket cut from the passport login reply and sent back to the server in USR TWN S.
        /// </summary>
        string passport_auth = "";

        int msgr_port = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MsnPort"] ?? "1863");
        /// <summary>
        /// listcounter is the contact count from the SYN reply and listreceived counts LST lines.
        /// When they match, the whole list has arrived and the bot goes online.
        /// </summary>
        int listreceived = 0;
        int listcounter = 0;
        /// <summary>
        /// Consumes abuff one command at a time: each pass splits it on CR and LF, acts on the
        /// first piece by its leading token, then removes that piece and repeats until the buffer
        /// is empty. Payloads announced by a length field (MSG, UBX) are read from sr here, not
        /// taken from abuff.
        /// </summary>
        private void HandleInput()
        {
            bool done=false;
            while (!done)
            {
                string[] incmds = abuff.Split(new char[] { '\r', '\n' });

                bool cleared = false;
                if (incmds.Length > 0)
                {
                    if (incmds[0].StartsWith("VER"))
                    {

                        // The server echoes the protocol list it accepts. Only when the reply
                        // contains the whole list that was sent does the state move to
                        // MSNP_VER_NEG, so the next pass of the thread sends CVR.
                        if (incmds[0].Contains(version_code))
                        {
                            procedures_state = (int)version_mng.MSNP_VER_NEG;
                            Console.WriteLine("Version is ok!");
                        }
                        else
                        {
                            // Here the state stays at running, so no further handshake command is
                            // sent.
                            MessageBox.Show("Your version is incompatable with the server.");
                        }


                    }
                    else if (incmds[0].StartsWith("CVR"))
                    {
                        procedures_state = (int)version_mng.MSNP_VER_HAN;
                        Console.WriteLine("Protocol Version is ok!");
                    }
                    else if (incmds[0].StartsWith("XFR"))
                    {
                        msgr_host = incmds[0].Split(new char[] { ':', ' ' })[3];
                        msgr_port = Convert.ToInt32(incmds[0].Split(new char[] { ':', ' ' })[4]);
                        procedures_state = (int)version_mng.MSNP_SWI_REDIR;
                        Console.WriteLine("Redirecting");
                    }
                    else if (incmds[0].StartsWith("USR"))
                    {
                        if (incmds[0].Contains("TWN"))
                        {
                            // Token 4 of USR n TWN S <challenge> is the challenge.
                            // SetPassportCredentials blocks this thread for its network calls and
                            // fills passport_auth before the ticket is sent back.
                            SetPassportCredentials(incmds[0].Split(' ')[4]);
                            sw.WriteLine("USR " + transaction_id + " TWN S " + passport_auth);
                            sw.Flush();
                        }
                    }
                    else if (incmds[0].StartsWith("SBS"))
                    {
                        Console.WriteLine("SBS ok?!?");
                    }
                    else if (incmds[0].StartsWith("MSG"))
                    {
                        // Token 3 of the header line gives the payload length in UTF-8 bytes. The
                        // payload is read straight from the stream, because ReadLine would split
                        // it at its own line breaks.
                        string MSGfrom = abuff.Split(' ')[1];
                        // The server's own profile message is recognised by its repeated sender
                        // name. It is answered with SYN to ask for the contact list, stamped with
                        // the current local time. Day and month are zero-padded, so day 5 becomes
                        // 05, while hour, minute and second are not padded.
                        if (abuff.Contains("Hotmail Hotmail"))
                        {
                            Console.WriteLine("Hotmail stats recieved!");
                            string dd = Convert.ToString(DateTime.Now.Day);
                            if (dd.Length == 1) dd = "0" + dd;
                            string mm = Convert.ToString(DateTime.Now.Month);
                            if (mm.Length == 1) mm = "0" + mm;
                            string date = DateTime.Now.Year + "-" + mm + "-" + dd;



                            string time = DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second + "." + DateTime.Now.Millisecond;
                            sw.WriteLine("SYN "+transaction_id +" "+ date + "T" + time + "-07:00 2005-04-23T18:57:54.2070000-07:00");
                            sw.Flush();
                        }
                        string payload = ReadChars(sr, Convert.ToInt32(abuff.Split(' ')[3]));
                        // The text after the first blank line is the body. Messages from the
                        // server account are not printed.
                        if (MSGfrom != "Hotmail")
                        Console.WriteLine(MSGfrom + " says: " + payload.Split(new string[] { "\r\n\r\n" },StringSplitOptions.None)[1]);

                    }
                    else if (incmds[0].StartsWith("GTC"))
                    {

                    }
                    else if (incmds[0].StartsWith("BLP"))
                    {

                    }

                    else if (incmds[0].StartsWith("PRP"))
                    {
                        // When the server reports a display name that differs from bot_name, the
                        // bot sets its own. Token 2 is compared with the encoded name, so SL BOT
                        // matches SL%20BOT, and a matching name sends nothing.
                        if (incmds[0].Contains("PRP MFN "))
                        {
                            lock (sw)
                            {
                                string[] tokens = incmds[0].Split(' ');
                                if (tokens.Length < 3 || tokens[2] != encode(bot_name))
                                {
                                    sw.WriteLine("PRP 163 MFN "+ encode(bot_name)+"\r\n");
                                    sw.Flush();
                                }
                            }
                        }
                    }


                    else if (incmds[0].StartsWith("LST"))
                    {
                        // CHG to go online and UUX with the personal message are sent only when
                        // the LST count reaches the SYN total. For example, a SYN announcing 3
                        // contacts triggers them on the third LST line.
                        listreceived++;
                        if (listreceived ==listcounter)
                        {
                            sw.WriteLine("CHG "+transaction_id+" NLN 1073791084");
                            string personalMessage = "<Data><PSM>Torneno' Secondlife Bot v0.705</PSM><CurrentMedia></CurrentMedia></Data>";
                            sw.WriteLine("UUX 162 "+personalMessage.Length);
                            sw.Write(personalMessage);
                            sw.Flush();
                        }
                    }
                    else if (incmds[0].StartsWith("LSG"))
                    {

                    }
                    else if (incmds[0].StartsWith("BPR"))
                    {

                    }
                    else if (incmds[0].StartsWith("GCF"))
                    {

                    }
                    else if (incmds[0].StartsWith("<Data>"))
                    {
                        // A line starting with <Data> is payload text that reached the command
                        // parser instead of being read by length.
                        MessageBox.Show("Wrong handled <Data>");
                    }
                    else if (incmds[0].StartsWith("UUX"))
                    {

                    }
                    else if (incmds[0].StartsWith("CHG"))
                    {

                    }
                    else if (incmds[0].StartsWith("SYN"))
                    {
                        // Token 4 of the SYN reply is taken as the number of LST lines to expect.
                        listcounter = Convert.ToInt32(incmds[0].Split(' ')[4]);
                    }

                    else if (incmds[0].StartsWith("UBX"))
                    {
                        // Token 2 is the payload length. The payload is read and dropped so its
                        // text never reaches abuff as commands.
                        ReadChars(sr, Convert.ToInt32(incmds[0].Split(' ')[2]));
                    }

                    else if (incmds[0].StartsWith("ILN"))
                    {

                    }
                    else if (incmds[0].StartsWith("NLN"))
                    {

                    }
                    else if (incmds[0].StartsWith("FLN"))
                    {

                    }
                    else if (incmds[0].StartsWith("QRY"))
                    {
                        Console.WriteLine("Challenge = ok!");
                    }
                    else if (incmds[0].StartsWith("RNG"))
                    {
                        // The invitation reads RNG <session> <host:port> CKI <auth>. Splitting on
                        // spaces puts the session ID at 1 and the auth token at 4, while also
                        // splitting on the colon gives the host at 2 and the port at 3.
                        MSNBOX_name = incmds[0].Split(' ')[1];
                        MSNBOX_auth = incmds[0].Split(' ')[4];
                        // The SBSession constructor connects and answers the invitation at once,
                        // and only then is the session added to the shared list under its lock.
                        SBSession session = new SBSession(incmds[0].Split(' ', ':')[2], Convert.ToInt32(incmds[0].Split(' ', ':')[3]), MSNBOX_name, MSNBOX_auth, this);
                        lock (SBSessions)
                            SBSessions.Add(session);
                    }
                    else if (incmds[0].StartsWith("ADC"))
                    {
                        string[] tokens = incmds[0].Split(' ');
                        // With five tokens, tokens 3 and 4 are sent back in an ADC to the FL list.
                        // With six tokens, token 3 alone goes in an ADC to the AL list, and other
                        // lengths send nothing.
                        if (tokens.Length == 5)
                        {
                            sw.WriteLine("ADC " + transaction_id.ToString() + " FL " + incmds[0].Split(' ')[3] + " " + incmds[0].Split(' ')[4]);
                            Console.WriteLine("ADC " + transaction_id.ToString() + " FL " + incmds[0].Split(' ')[3] + " " + incmds[0].Split(' ')[4]);
                            sw.Flush();
                        }
                        else if (tokens.Length == 6)
                        {
                            sw.WriteLine("ADC " + transaction_id.ToString() + " AL " + incmds[0].Split(' ')[3]);
                            Console.WriteLine("ADC " + transaction_id.ToString() + " AL " + incmds[0].Split(' ')[3]);
                            sw.Flush();
                        }
                    }
                    else if (incmds[0].StartsWith("CHL"))
                    {
                        // The challenge at token 2 goes to ChallengeBuilder with the product key
                        // and ID. The response is written right after the QRY line with no line
                        // break of its own.
                        sw.WriteLine("QRY " + transaction_id.ToString() + " " + PRODUCTID + " " + 32);
                        string challenge = incmds[0].Split(new char[] { ' ' })[2];
                        string result = MSNP11.ChallengeBuilder.CreateChallengeResponse(PRODUCTKEY, PRODUCTID, challenge);
                        sw.Write(result);
                        sw.Flush();
                    }
                    else if (incmds[0].StartsWith("800"))
                    {
                        
                    }
                    else if (incmds[0]=="")
                    {
                    }
                    else
                        MessageBox.Show("unhandled: " + incmds[0], "Main MSN Replier");

                    // Removes the handled command plus two characters for its CRLF. When abuff
                    // holds a single line without a break, as ServerThreadStart leaves it, the
                    // length check fails and the buffer is emptied, so the loop ends after one
                    // pass.
                    if (!cleared)
                    {
                        if (abuff.Length >= incmds[0].Length+2)
                        {
                            abuff = abuff.Substring(incmds[0].Length+2);

                        }
                        else
                            abuff = "";
                    }
                    if (abuff.Length == 0) done = true;
                }
                else done = true;
            }
        }

        /// <summary>
        /// Gets a passport ticket. First it asks the nexus service which login host to use, then it
        /// sends the credentials and the server's challenge to that host. It repeats, with the
        /// password typed at the console prompt, until the reply contains "200 OK".
        /// </summary>
        private void SetPassportCredentials(string challenge)
        {
            // The nexus request runs once; only the login step below is repeated on a wrong
            // password.
            TcpClient nexus = new TcpClient("nexus.passport.com", 443);
            SslStream stream = new SslStream(nexus.GetStream());
            stream.AuthenticateAsClient("nexus.passport.com");

            string request = "GET /rdr/pprdr.asp HTTP/1.0\r\n\r\n";
            byte[] buffer = new byte[request.Length];

            // Each char becomes one byte, and Convert.ToByte throws for any char above 255, so the
            // request has to be single-byte text.
            for (int i = 0; i < request.Length; i++)
                buffer[i] = Convert.ToByte(request[i]);

            stream.Write(buffer, 0, request.Length);
            stream.Flush();
            int nextByte = 0;
            string response = "";

            // Reads one byte at a time until the server closes the stream, mapping each byte to
            // the char with the same code.
            while (nextByte != -1)
            {
                nextByte = stream.ReadByte();
                if (nextByte != -1)
                    response = response + Convert.ToString(Convert.ToChar(nextByte));
            }
            nexus.Close();
            bool successful=false;
            string nexusResponse = response;
            while (!successful)
            {
            // The login URL sits between DALogin= and ,DAReg, so entry 1 of the split is that URL,
            // host first. For host/path, the host opens the TLS connection and /path becomes the
            // request line.
            string loginAddress = response.Split(new string[] { "DALogin=",",DAReg" },StringSplitOptions.RemoveEmptyEntries)[1];
            TcpClient passport_auth_call = new TcpClient(loginAddress.Split('/')[0], 443);
            stream = new SslStream(passport_auth_call.GetStream());
            stream.AuthenticateAsClient(loginAddress.Split('/')[0]);

            // The request path is the URL with its host removed. The account and password are
            // escaped with encode, and the server's challenge is appended as received.
            request = "GET " + loginAddress.Split(new string[] { loginAddress.Split('/')[0] }, StringSplitOptions.RemoveEmptyEntries)[0] + " HTTP/1.1\r\nAuthorization: Passport1.4 OrgVerb=GET,OrgURL=http%3A%2F%2Fmessenger%2Emsn%2Ecom,sign-in=" + encode(my_mail) + ",pwd=" + encode(my_pass) + "," + challenge + "\r\nHost: login.passport.com\r\n\r\n";
            buffer = new byte[request.Length];

            for (int i = 0; i < request.Length; i++)
                buffer[i] = Convert.ToByte(request[i]);

            stream.Write(buffer, 0, request.Length);
            stream.Flush();
            nextByte = 0;
            response = "";

            while (nextByte != -1)
            {
                nextByte = stream.ReadByte();
                if (nextByte != -1)
                    response = response + Convert.ToString(Convert.ToChar(nextByte));
            }
            passport_auth_call.Close();

            // Success is found by searching the whole reply, headers included, for 200 OK.
            if (response.Contains("200 OK"))
                successful = true;
            else
            {Console.Write("Password invalid!\r\nPlease re-enter your password :"); 
            // Restores the saved nexus reply so the next pass finds the same login URL.
            response = nexusResponse;
            // The next pass sends the password typed at the prompt. When the console has no
            // more input, the sign-in gives up without a ticket.
            my_pass = Console.ReadLine();
            if (my_pass == null)
                return;}
            }
            // The ticket is the text between PP=' and ',ru in the login reply.
            passport_auth = response.Split(new string[] {"PP='","',ru"},StringSplitOptions.RemoveEmptyEntries)[1];
        }

        /// <summary>
        /// Handshake step, holding a version_mng value. ServerThreadStart acts on it at the start
        /// of each pass and sets it to running before reading, and HandleInput moves it forward
        /// from the replies.
        /// </summary>
        private static int procedures_state = 0;
        public event MSNMessageEventHandler OnMessage;
        /// <summary>
        /// Sent in VER, and a VER reply has to contain this whole string to pass.
        /// </summary>
        private const string version_code = "MSNP11 MSNP10 CVR0";
        private const string client_info = "0x040c winnt 5.1 i386 MSNMSGR 7.0.0777 msmsgs";
        
        /// <summary>
        /// Advanced once per pass of the connection loop and wrapped back to 1 after 600. Outgoing
        /// commands, including those from sessions, carry the current value.
        /// </summary>
        private static int transaction_id = 1;

        public const string PRODUCTKEY = "YOUR_PRODUCT_KEY";
        public const string PRODUCTID = "YOUR_PRODUCT_ID";

        /// <summary>
        /// Raises OnMessage only when a handler is attached.
        /// </summary>
        private void RaiseOnMessage(string session, string message, string sender)
        {
            if (OnMessage != null)
                OnMessage(session, message, sender);
        }
        
        #region MSN SB Session
        /// <summary>
        /// One chat connection to a switchboard server. The constructor connects, answers with ANS
        /// using the invitation's ID and auth, and starts a thread that reads lines into buffer and
        /// dispatches them. The session leaves the shared list when its connection closes or its
        /// participants leave.
        /// </summary>
        private class SBSession
        {
            public string ID = "";

            StreamWriter sw;
            StreamReader sr;
            TcpClient tcp;
            string ip;
            Thread MainThread;
            string buffer="";
            string my_auth;
            /// <summary>
            /// Participant count: set by IRO, raised by JOI and lowered by BYE. Below one, the
            /// session ends.
            /// </summary>
            int usercount;
            public SBSession(string ip, int port,string ID,string auth,msnconnect outer)
            {
                this.ip = ip;
                this.ID=ID;
                usercount = 1;
                my_auth = auth;
                // The thread is built here but started only after tcp, sw and sr are set, because
                // its loop reads them at once.
                MainThread = new Thread(new ThreadStart(delegate()
                {
                    while (true)
                {
                // Reading goes on only while connected and while the owner has not cleared the
                // list.
                if (tcp.Connected && msnconnect.SBSessions != null)
                {
                    try
                    {
                        string line = sr.ReadLine();
                        // A null line means the server closed the connection. Closing it here
                        // too sends the next pass to the disconnected branch.
                        if (line == null) { tcp.Close(); continue; }
                        // ReadLine strips the line break, so buffer holds a single line when
                        // HandleInput runs.
                        buffer += line;
                        Console.WriteLine(buffer);
                        HandleInput();
                    }
                    // A line that fails to be handled is dropped, so the next lines are not
                    // appended to it.
                    catch (Exception) { buffer = ""; }
                }
                else
                {
                    // A null list means the owner was disposed, so the thread stops itself.
                    // Otherwise, the session with this ID is removed from the list, and the
                    // thread ends.
                    if (msnconnect.SBSessions != null)
                    {
                        lock (msnconnect.SBSessions)
                        {
                            for (int a = 0; a < msnconnect.SBSessions.Count; a++)
                            {
                                if (msnconnect.SBSessions[a].ID == ID)
                                    msnconnect.SBSessions.RemoveAt(a);
                            }
                        }
                        return;
                    }
                    else
                    {
                        MainThread.Abort();
                    }
                }
                }
                }));
                tcp = new TcpClient(ip, port);
                sw = new StreamWriter(tcp.GetStream());
                sr = new StreamReader(tcp.GetStream());
                sw.WriteLine("ANS " + transaction_id + " " + outer.my_mail + " " + my_auth + " " + ID);
                sw.Flush();
                MainThread.Start();
            }
            ~SBSession()
            {
                tcp = null;

                MainThread.Abort();

                MainThread = null;
            }
            /// <summary>
            /// Dispatches the line in buffer by its leading token, then cuts that command off the
            /// front. Since buffer holds one line without its break, this empties it and the loop
            /// runs once.
            /// </summary>
            void HandleInput()
            {
                bool done = false;
                while (!done)
                {
                    string[] incmds = buffer.Split(new string[] { "\r\n" }, StringSplitOptions.None); bool cleared = false;
                if (incmds.Length > 0)
                {
                    if (incmds[0].StartsWith("IRO"))
                    {
                        Console.WriteLine("IRO: " + incmds[0]);
                        // Token 3 of the roster line is the number of participants.
                        usercount = Convert.ToInt32(incmds[0].Split(' ')[3]);
                    }
                    else if (incmds[0].StartsWith("ANS"))
                    {

                    }
                    else if (incmds[0].StartsWith("JOI"))
                    {
                        usercount++;
                    }
                    else if (incmds[0].StartsWith("MSG"))
                    {
                        // Token 3 of the MSG header is the payload size in bytes. ReadChars takes
                        // exactly that much from the stream, so the payload's own lines are not
                        // parsed as commands.
                        string payload = ReadChars(sr, Convert.ToInt32(incmds[0].Split(' ')[3]));
                        string typing = "N";
                        // Payloads with a TypingUser header are typing notices; they are logged
                        // and raise no event.
                        if (payload.Contains("TypingUser:"))
                        {
                            typing = "U";
                        }
                        Console.WriteLine("Someone Wrote: " + payload);
                        Console.Write("MSG " + transaction_id + " " + typing + " " + buffer.Split(' ')[3]+"\r\n"+payload);
                        if (!payload.Contains("TypingUser:"))
                        {
                            if (Mainclass != null)
                            { var blocks =payload.Split(new string[] { "\r\n\r\n", "\n\r\n\r" }, StringSplitOptions.RemoveEmptyEntries);
                            if (blocks.Length > 1)
                            {
                            string body=payload.Remove(0,blocks[0].Length+4);
                                if (Mainclass.OnMessage != null)
                                    Mainclass.OnMessage(ID, body, "donno");
                            }
                            }
                        }
                    }
                    else if (incmds[0].StartsWith("BYE"))
                    {
                        // With exactly two tokens, the session is torn down at once: its socket is
                        // closed, its entry removed and its own thread aborted, which also ends
                        // this call. With more tokens, one participant is counted out.
                        if (incmds[0].Split(' ').Length == 2)
                        {
                            //destroy
                            tcp.Close();
                            lock (msnconnect.SBSessions)
                            {
                                for (int i = 0; i < msnconnect.SBSessions.Count; i++)
                                {
                                    if (msnconnect.SBSessions[i].ID == ID)
                                    {
                                        Thread sessionThread = msnconnect.SBSessions[i].MainThread;
                                        msnconnect.SBSessions.RemoveAt(i);
                                        sessionThread.Abort();
                                    }
                                }
                            }
                        }
                        else
                        {
                            usercount--;
                            if (usercount < 1)
                            {//destroy
                                // Closing the connection ends the thread at its next pass.
                                tcp.Close();
                                lock (msnconnect.SBSessions)
                                {
                                    for (int i = 0; i < msnconnect.SBSessions.Count; i++)
                                    {
                                        if (msnconnect.SBSessions[i].ID == ID)
                                            msnconnect.SBSessions.RemoveAt(i);
                                    }
                                }
                            }

                        }
                    }
                    else
                        MessageBox.Show("unhandled: " + incmds[0], ID);

                    if (!cleared)
                    {
                        // Removes the handled line from the front. No break characters are skipped
                        // because ReadLine already dropped them.
                        if (buffer.Length >= incmds[0].Length)
                        {
                            buffer = buffer.Substring(incmds[0].Length);

                        }
                        else buffer = "";
                    }
                    if (buffer.Length == 0) done = true;
                    }
                else done = true;
                }
            }
            /// <summary>
            /// Sends one chat line as a MIME text message with fixed font headers. Locking sw keeps
            /// calls from other threads, such as SendMessage, from interleaving their writes.
            /// </summary>
            public void Message(string msg)
            {

                lock (sw)
                {
                    // The headers are ASCII, so their char count equals their byte count. A
                    // message like héllo adds 6 bytes, not 5.
                    string Headers = "MIME-Version: 1.0" + "\r\n" + "Content-Type: text/plain; charset=UTF-8" + "\r\n" + "X-MMS-IM-Format: FN=Arial; EF=I; CO=0; CS=0; PF=22" + "\r\n\r\n";
                    // The length field counts the headers plus the message in UTF-8 bytes.
                    sw.Write("MSG " + transaction_id + " U " + (Headers.Length + Encoding.UTF8.GetByteCount(msg)) + "\r\n" + Headers + msg);
                    sw.Flush();
                }
            }
        }
        #endregion
        #region utility functions
        /// <summary>
        /// Handshake steps stored in procedures_state. INIT sends VER, VER_NEG sends CVR, VER_HAN
        /// sends USR, SWI_REDIR reconnects, and RUNNING sends nothing and just reads.
        /// </summary>
        private enum version_mng
        {
            MSNP_INIT=0,
            MSNP_VER_NEG=1,
            MSNP_SWI_REDIR=2,
            MSNP_VER_HAN=3,
            MSNP_RUNNING=4
        };
        /// <summary>
        /// Returns true if a session in the shared list has this ID. It returns false when none
        /// matches or when Dispose has cleared the list.
        /// </summary>
        public bool CheckSBSession(string ID)//check for connection ids
        {
            if (SBSessions != null)
                {
                    lock (SBSessions)
                    {
                        for (int a = 0; a < msnconnect.SBSessions.Count; a++)
                        {
                            if (msnconnect.SBSessions[a].ID == ID)
                                return true;
                        }
                    }
                }
            return false;
        }
        /// <summary>
        /// Sends msg on each session whose ID matches; an unknown ID sends nothing.
        /// </summary>
        public void SendMessage(string session,string msg)
        {
            lock (SBSessions)
            {
                
                for (int i =0; i<msnconnect.SBSessions.Count; i++)
                {
                    if (msnconnect.SBSessions[i].ID == session)
                    {
                        msnconnect.SBSessions[i].Message(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Reads characters making up exactly count UTF-8 bytes, unless the stream ends first, in
        /// which case it returns what was read. A zero or negative count returns an empty string.
        /// Reads happen in chunks of at most 4096, and of no more characters than the bytes left
        /// must hold (a character takes at most three), so a chunk never reads past the payload.
        /// </summary>
        private static string ReadChars(StreamReader reader, int count)
        {
            StringBuilder result = new StringBuilder();
            char[] chars = new char[Math.Min(Math.Max(count, 0), 4096)];
            int bytes = 0;
            while (bytes < count)
            {
                // (count - bytes + 2) / 3 rounds the bytes left up to whole three-byte characters.
                // For example, 10 bytes left allows 4 chars, and 1 byte left still allows 1.
                int read = reader.ReadBlock(chars, 0, Math.Min(chars.Length, (count - bytes + 2) / 3));
                if (read <= 0)
                    break;
                result.Append(chars, 0, read);
                // Recounts the UTF-8 length of everything read so far after each chunk.
                bytes = Encoding.UTF8.GetByteCount(result.ToString());
            }
            return result.ToString();
        }
        
        #endregion
        #region input data

        /// <summary>
        /// Writer and reader on the notification connection. Both are replaced when a redirect
        /// reconnects.
        /// </summary>
        private static StreamWriter sw;
        private static StreamReader sr;

        /// <summary>
        /// The last two non-empty lines received, updated by ServerThreadStart before each
        /// dispatch.
        /// </summary>
        private static string previousline = "";

        private static string lastline = "";
        private Thread MainThread;
        #region encoder

        private static string encode(string ret)
        {
            ret = ret.Replace(" ", "%20");
            ret = ret.Replace(":", "%3A");
            ret = ret.Replace("/", "%2F");
            ret = ret.Replace(".", "%2E");
            ret = ret.Replace("@", "%40");
            return ret;
        }

        /// <summary>
        /// Reverses encode for the same five escapes only.
        /// </summary>
        private static string decode(string ret)
        {
            ret = ret.Replace("%20", " ");
            ret = ret.Replace("%3A", ":");
            ret = ret.Replace("%2F", "/");
            ret = ret.Replace("%2E", ".");
            ret = ret.Replace("%40", "@");
            return ret;
        }

        #endregion

        #endregion
        /// <summary>
        /// The most recently constructed instance; sessions raise OnMessage through it.
        /// </summary>
        public static msnconnect Mainclass = null;


        private static TcpClient tcp;
        private static List<SBSession> SBSessions;
        #region thr
        /// <summary>
        /// Body of the connection thread. Each pass first acts on procedures_state, sending one
        /// handshake command or reconnecting after a redirect. Unless it has just reconnected, it
        /// then sets the state to running and blocks on one line. After a redirect the state
        /// returns to MSNP_INIT, so the next pass restarts the handshake with VER on the new
        /// server.
        /// </summary>
        private void ServerThreadStart()
        {
            #region con
            tcp = new TcpClient();
            Console.WriteLine("Connecting to " + msgr_host + " ....");
            // Connects to the first address DNS returns for the host.
            tcp.Connect(new IPEndPoint(Dns.GetHostEntry(msgr_host).AddressList[0], msgr_port));
            Console.WriteLine("Connection enstablished");
            sw = new StreamWriter(tcp.GetStream());
            sr = new StreamReader(tcp.GetStream());
#endregion
            while (tcp.Connected)
            {
                switch (procedures_state)
                {
                    case (int)version_mng.MSNP_INIT:
                        {
                            sw.WriteLine("VER " + transaction_id.ToString() + " " + version_code);
                            sw.Flush();
                            Console.WriteLine("VER " + transaction_id.ToString() + " " + version_code);
                            break;
                        }

                    case (int)version_mng.MSNP_VER_NEG:
                        {
                            sw.WriteLine("CVR " + transaction_id.ToString() + " 0x040c winnt 5.1 i386 MSNMSGR 7.0.0777 msmsgs " + my_mail);
                            sw.Flush();
                            Console.WriteLine("CVR " + transaction_id.ToString() + " 0x040c winnt 5.1 i386 MSNMSGR 7.0.0777 msmsgs " + my_mail);
                            break;
                        }

                    case (int)version_mng.MSNP_VER_HAN:
                        {
                            sw.WriteLine("USR " + transaction_id.ToString() + " TWN I " + my_mail);
                            sw.Flush();
                            Console.WriteLine("USR " + transaction_id.ToString() + " TWN I " + my_mail);
                            break;
                        }


                    case (int)version_mng.MSNP_SWI_REDIR:
                        {
                            // The old connection is closed, and new streams are made for the host
                            // and port taken from XFR.
                            tcp.Close();
                            tcp = new TcpClient();
                            tcp.Connect(msgr_host, msgr_port);
                            sw = new StreamWriter(tcp.GetStream());
                            sr = new StreamReader(tcp.GetStream());
                            Console.WriteLine("redirected to " + msgr_host + ":" + msgr_port);
                            break;
                        }
                        
                   
                }
                if (procedures_state != (int)version_mng.MSNP_SWI_REDIR)
                {
                    // Set before reading, so a reply that leaves the state alone makes later
                    // passes only read.
                    procedures_state = (int)version_mng.MSNP_RUNNING;
                    try
                    {
                        string line = sr.ReadLine();
                        // A null line means the server closed the connection, and the thread ends.
                        if (line == null)
                            return;
                        abuff += line;
                    }
                    catch (IOException)
                    {
                        // Dispose aborts this thread while it waits here, and Mono reports that as
                        // an IOException. The thread ends quietly.
                        return;
                    }

                    if (abuff != "")
                    {
                        previousline = lastline;
                        lastline = abuff;
                    }
                    Console.WriteLine(abuff);
                    HandleInput();
                }
                else
                    procedures_state = (int)version_mng.MSNP_INIT;
                // Each pass advances the counter, whether or not it sent a command.
                transaction_id++;
                if (transaction_id > 600)
                    transaction_id = 1;
            }
        }
        #endregion
        #region class managing
        /// <summary>
        /// Clearing the static list first makes session threads stop reading and abort themselves
        /// at their next pass. The connection thread is then aborted, and the shared streams and
        /// socket are released.
        /// </summary>
        public void Dispose()
        {
            SBSessions = null;
            MainThread.Abort();
            if (sw != null)
                sw.Dispose();
            if (sr != null)
                sr.Dispose();
            if (tcp != null)
                tcp.Close();
        }
        #endregion
    };
}
