/*
 * Wraps the library's NetworkManager for the bot: Login checks the account, stores the login
 * parameters and starts logging in, and the connection callbacks turn login and disconnect results
 * into OnNetworkEvent notifications. The saved loginParams and the reconnecting flag are shared by
 * the callbacks and a ten-second timer. As a result, an unexpected disconnect, a failed relogin or
 * a connection found down by the timer each start another login with the same parameters. The
 * timer is started on each successful login and stopped on a client-initiated disconnect.
 */
using System;
using libsecondlife;
using libsecondlife.TestClient;
using System.Diagnostics;
using System.Timers;

namespace RenriVex
{
    public class TBNetworkManager
    {
        public delegate void NetworkEventHandler(NetworkEventType type, string data);

        public event NetworkEventHandler OnNetworkEvent;

        public BotCore Client;
        protected NetworkManager Network;
        private LoginParams loginParams;
        /// <summary>
        /// Set while an automatic relogin is under way; it makes a failed login retry instead of
        /// reporting failure, and it keeps the timer from starting a second login.
        /// </summary>
        private bool reconnecting = false;
        
        /// <summary>
        /// Fires every 10000 ms once started; with no synchronizing object set, System.Timers
        /// raises Elapsed on a thread-pool thread.
        /// </summary>
        private Timer conchecktimer = new Timer(10000); 

        public TBNetworkManager(BotCore client)
        {
            Client = client;

            Network = new NetworkManager(Client);
            Network.OnCurrentSimChanged += new NetworkManager.CurrentSimChangedCallback(OnCurrentSimChanged);
            Network.OnConnected += new NetworkManager.ConnectedCallback(OnConnected);
            Network.OnDisconnected += new NetworkManager.DisconnectedCallback(OnDisconnected);
            Network.OnLogin += new NetworkManager.LoginCallback(OnLogin);

            conchecktimer.Elapsed += delegate(object sender, ElapsedEventArgs e)
            {
                // Starts a relogin only when the connection is down and no relogin is already
                // under way.
                if ((Network.Connected == false) && (!reconnecting))
                {
                    reconnecting = true;
                    Network.BeginLogin(loginParams);
                }

            }; 
        }
        
        public NetworkManager GetNetworkManager()
        {
            return Network;
        }

        public void Login(string fn, string ln, string pass, string startloc)
        {
            // The check's string result picks the path: "true" logs in, "update" starts the
            // updater and ends this process, and anything else reports OFFLINE with "notbot".
            string checkValid = SecurityCheck.CheckValidityAccount(fn, ln);
            if (checkValid == "true")
            {
                this.Client.Firstname = fn;
                this.Client.Lastname = ln;
                this.Client.Password = pass;

                // The parameters are kept in loginParams because every automatic relogin reuses
                // them.
                loginParams = Network.DefaultLoginParams(
                    this.Client.Firstname,
                    this.Client.Lastname,
                    this.Client.Password,
                    "Torneno' SL Bot 0.705", "your@ddressplz.com"
                );
                loginParams.Start = startloc;
            
                Network.BeginLogin(loginParams);
            }
            else
            {
                if (checkValid == "update")
                {
                    string startInfo = "\"" + "http://bot.example/\\Downloads\\newbot.file" + "\"" + " " + "\"" + "Veltavan Bot (Secondlife).exe" + "\"" + " " +
                    "\"" + "http://bot.example/\\Downloads\\newlibsl.lib" + "\"" + " " + "\"" + "libsecondlife.dll" + "\"";

                    Process.Start("Updater.exe", startInfo);

                    // The process is killed right after Updater.exe is started, so nothing after
                    // this call runs.
                    Process.GetCurrentProcess().Kill();
                }
                else
                    OnNetworkEvent(NetworkEventType.OFFLINE, "notbot");
            }
        }

        private void OnLogin(LoginStatus login, string message)
        {
            if (login == LoginStatus.Success)
            {
                // A successful login ends any relogin cycle.
                if (reconnecting)
                    reconnecting = false;

                Client.Self.RequestBalance();
                // Resets the current inventory directory to the root folder on every successful
                // login, relogins included.
                Client.curDirectoryID = Client.Inventory.Store.RootFolder.UUID;
                    
                OnNetworkEvent(NetworkEventType.ONLINE, "");

                conchecktimer.Start();
            }
            
            if (login == LoginStatus.Failed)
            {
                // During a relogin a failure is retried at once with the same parameters instead
                // of being reported.
                if (reconnecting)
                    Network.BeginLogin(loginParams);
                else
                    OnNetworkEvent(NetworkEventType.OFFLINE, "loginfail");
            }
        }
        private void OnDisconnected(NetworkManager.DisconnectType reason, string message)
        {
            // Only a client-initiated disconnect is treated as final; any other reason triggers a
            // relogin.
            if (reason != NetworkManager.DisconnectType.ClientInitiated)
            {
                reconnecting = true;
                Network.BeginLogin(loginParams);
            }
            else
            {
                conchecktimer.Stop();
                OnNetworkEvent(NetworkEventType.OFFLINE, "");
            }
        }
        private void OnConnected(object sender)
        {
            
        }
        private void OnCurrentSimChanged(Simulator PreviousSimulator)
        {
            // Make sure we don't meander around in the darkness
            Client.Appearance.UpdateAppearance();

            // Update rotation when changing sims
            Client.UpdateRotation();

            NetworkEventHandler handler = OnNetworkEvent;
            handler(NetworkEventType.SIM_CHANGED, "In: " + Network.CurrentSim.Name + "(" + Client.Self.SimPosition.ToString() + ")");

            
            // 2π radians is a full turn, so the field of view is set to the whole circle.
            Client.setFOV(Convert.ToSingle(2 * Math.PI));
        }
    }
}
