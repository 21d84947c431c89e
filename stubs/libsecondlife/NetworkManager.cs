// Replacement for the libsecondlife NetworkManager: login and logout against the in-process
// stand-in grid, packets sent to it, and the packets and events it answers with dispatched to the
// registered callbacks on one network thread, as the real library does.
using System;
using System.Collections.Generic;
using System.Threading;
using libsecondlife.Packets;
using libsecondlife.Utilities;

namespace libsecondlife
{
    public class NetworkManager
    {
        public enum DisconnectType
        {
            ClientInitiated, ServerInitiated, NetworkTimeout, SimShutdown
        }

        public delegate void PacketCallback(Packet packet, Simulator simulator);
        public delegate void CurrentSimChangedCallback(Simulator PreviousSimulator);
        public delegate void ConnectedCallback(object sender);
        public delegate void DisconnectedCallback(DisconnectType reason, string message);
        public delegate void LoginCallback(LoginStatus login, string message);

        public event CurrentSimChangedCallback OnCurrentSimChanged;
        public event ConnectedCallback OnConnected;
        public event DisconnectedCallback OnDisconnected;
        public event LoginCallback OnLogin;

        public bool Connected;
        // before the login and after a drop, a simulator that is not connected
        public Simulator CurrentSim = new Simulator();

        internal readonly SecondLife Client;
        internal ObjectManager Objects;
        private readonly Dictionary<PacketType, List<PacketCallback>> callbacks = new Dictionary<PacketType, List<PacketCallback>>();
        private readonly Queue<KeyValuePair<DateTime, Action>> inbox = new Queue<KeyValuePair<DateTime, Action>>();
        // how long an answer takes to arrive, as over a network: callers set up what they wait
        // for right after they ask
        private static readonly TimeSpan Latency = TimeSpan.FromMilliseconds(30);

        public NetworkManager(SecondLife client)
        {
            Client = client;
            Thread thread = new Thread(Dispatch);
            thread.IsBackground = true;
            thread.Name = "network";
            thread.Start();
        }

        public LoginParams DefaultLoginParams(string firstName, string lastName, string password, string userAgent, string author)
        {
            LoginParams login = new LoginParams();
            login.FirstName = firstName;
            login.LastName = lastName;
            login.Password = password;
            login.UserAgent = userAgent;
            login.Author = author;
            return login;
        }

        public void BeginLogin(LoginParams login)
        {
            Post(delegate { StandInGrid.Current.Login(this, login); });
        }

        public void Logout()
        {
            Shutdown(DisconnectType.ClientInitiated);
        }

        public void Shutdown(DisconnectType type)
        {
            if (!Connected)
                return;
            StandInGrid.Current.Logout(this);
            Disconnected(type, "Logged out");
        }

        public void RegisterCallback(PacketType type, PacketCallback callback)
        {
            lock (callbacks)
            {
                if (!callbacks.ContainsKey(type))
                    callbacks[type] = new List<PacketCallback>();
                callbacks[type].Add(callback);
            }
        }

        public void SendPacket(Packet packet)
        {
            if (Connected)
                StandInGrid.Current.Receive(this, packet);
        }

        internal void Disconnected(DisconnectType type, string message)
        {
            Connected = false;
            if (CurrentSim != null)
                CurrentSim.Connected = false;
            Post(delegate { if (OnDisconnected != null) OnDisconnected(type, message); });
        }

        /// <summary>
        /// Only Success or Failed is reported, with none of the intermediate login states the
        /// library passes through.
        /// </summary>
        internal void LoggedIn(bool success, string message, Simulator previous)
        {
            if (success)
            {
                if (OnConnected != null) OnConnected(this);
                if (OnLogin != null) OnLogin(LoginStatus.Success, message);
                if (OnCurrentSimChanged != null) OnCurrentSimChanged(previous);
            }
            else if (OnLogin != null)
            {
                OnLogin(LoginStatus.Failed, message);
            }
        }

        internal void SimChanged(Simulator previous)
        {
            if (OnCurrentSimChanged != null) OnCurrentSimChanged(previous);
        }

        /// <summary>Hands a packet from the grid to the callbacks registered for its type.</summary>
        internal void Deliver(Packet packet)
        {
            Post(delegate
            {
                List<PacketCallback> list;
                lock (callbacks)
                {
                    if (!callbacks.TryGetValue(packet.Type, out list))
                        return;
                    list = new List<PacketCallback>(list);
                }
                foreach (PacketCallback callback in list)
                    callback(packet, CurrentSim);
            });
        }

        /// <summary>Runs an answer of the grid on the network thread, after the others before it.</summary>
        internal void Post(Action action)
        {
            lock (inbox)
            {
                inbox.Enqueue(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + Latency, action));
                Monitor.Pulse(inbox);
            }
        }

        private void Dispatch()
        {
            while (true)
            {
                KeyValuePair<DateTime, Action> next;
                lock (inbox)
                {
                    while (inbox.Count == 0)
                        Monitor.Wait(inbox);
                    next = inbox.Dequeue();
                }
                TimeSpan wait = next.Key - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
                try
                {
                    next.Value();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception in a network callback: " + e);
                }
            }
        }
    }
}
