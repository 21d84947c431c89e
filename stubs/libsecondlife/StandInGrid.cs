// Plain in-process stand-in for the virtual world's grid (a game's server: not rebuilt). It holds a
// small world (regions, residents, groups, the avatars and prims present, the bot's inventory and
// worn items, friends, mute list, balances, texture data), answers what a logged-in bot asks of it
// from that world, and keeps, in order, what the bot asked as readable lines, each printed to the
// console. A test or a try sets the world up and makes it act with the public methods below.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using libsecondlife.Packets;

namespace libsecondlife.Utilities
{
    public class StandInGrid
    {
        private class Resident
        {
            public LLUUID Key;
            public string Name;
            public int Balance;
        }

        private class Region
        {
            public string Name;
            public int X, Y;
            public ulong Handle;
            public LLUUID MapImageID = LLUUID.Random();
            public List<Body> Avatars = new List<Body>();
            public Dictionary<uint, Primitive> Prims = new Dictionary<uint, Primitive>();
        }

        /// <summary>An avatar present in a region; Session is set for a logged-in bot.</summary>
        private class Body
        {
            public Resident Who;
            public Region Region;
            public uint LocalID;
            public LLVector3 Position;
            public uint SittingOn;
            public Session Session;
        }

        private class Session
        {
            public NetworkManager Net;
            public Body Body;
            public LLUUID PendingSit = LLUUID.Zero;
            public bool AutoPiloting;
            public List<LLUUID> Groups = new List<LLUUID>();
            public LoginParams Login;
            public byte[] Download;
        }

        public static readonly StandInGrid Current = new StandInGrid();

        /// <summary>Starting balance of a resident the grid has not seen before.</summary>
        public int StartBalance = 1000;

        private readonly List<string> log = new List<string>();
        private readonly List<Region> regions = new List<Region>();
        private readonly List<Resident> residents = new List<Resident>();
        private readonly Dictionary<LLUUID, string> groups = new Dictionary<LLUUID, string>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<LLUUID, InventoryBase> inventory = new Dictionary<LLUUID, InventoryBase>();
        private readonly List<LLUUID> worn = new List<LLUUID>();
        private readonly List<LLUUID> friends = new List<LLUUID>();
        private readonly List<LLUUID> online = new List<LLUUID>();
        private readonly List<LLUUID> mutes = new List<LLUUID>();
        private readonly Dictionary<LLUUID, byte[]> textures = new Dictionary<LLUUID, byte[]>();
        private readonly Dictionary<LLUUID, LLUUID> offers = new Dictionary<LLUUID, LLUUID>();
        private InventoryFolder root;
        private uint nextLocalID = 100;

        public StandInGrid()
        {
            Reset();
        }

        #region Setting the world up

        /// <summary>Empties the world and logs out every bot: one region, "Default Region", no one
        /// else, an inventory with only its root folder.</summary>
        public void Reset()
        {
            List<Session> old;
            lock (this)
            {
                old = new List<Session>(sessions);
                sessions.Clear();
                log.Clear();
                regions.Clear();
                residents.Clear();
                groups.Clear();
                inventory.Clear();
                worn.Clear();
                friends.Clear();
                online.Clear();
                mutes.Clear();
                textures.Clear();
                offers.Clear();
                AddRegion("Default Region", 1000, 1000);
                root = new InventoryFolder();
                root.UUID = LLUUID.Random();
                root.ParentUUID = LLUUID.Zero;
                root.Name = "My Inventory";
                root.PreferredType = AssetType.RootFolder;
                inventory[root.UUID] = root;
            }
            foreach (Session session in old)
                session.Net.Disconnected(NetworkManager.DisconnectType.ClientInitiated, "The grid was reset");
        }

        /// <summary>Adds a region at a place of the map (in region units of 256 m).</summary>
        public void AddRegion(string name, int x, int y)
        {
            Region region = new Region();
            region.Name = name;
            region.X = x;
            region.Y = y;
            region.Handle = ((ulong)(x * 256) << 32) | (uint)(y * 256);
            lock (this)
                regions.Add(region);
        }

        /// <summary>Adds a resident of the grid (or finds one) and returns its key.</summary>
        public LLUUID AddResident(string name)
        {
            lock (this)
                return Find(name, true).Key;
        }

        public LLUUID AddGroup(string name)
        {
            LLUUID id = LLUUID.Random();
            lock (this)
                groups[id] = name;
            return id;
        }

        public int BalanceOf(string name)
        {
            lock (this)
                return Find(name, true).Balance;
        }

        public void AddFriend(string name, bool isOnline)
        {
            lock (this)
            {
                LLUUID key = Find(name, true).Key;
                friends.Add(key);
                if (isOnline)
                    online.Add(key);
            }
        }

        public void AddMute(string name)
        {
            lock (this)
                mutes.Add(Find(name, true).Key);
        }

        public void AddTexture(LLUUID id, byte[] jpeg2000)
        {
            lock (this)
                textures[id] = jpeg2000;
        }

        public InventoryFolder RootFolder
        {
            get { return root; }
        }

        public LLUUID AddFolder(LLUUID parent, string name, AssetType preferred)
        {
            InventoryFolder folder = new InventoryFolder();
            folder.UUID = LLUUID.Random();
            folder.ParentUUID = parent;
            folder.Name = name;
            folder.PreferredType = preferred;
            lock (this)
                inventory[folder.UUID] = folder;
            return folder.UUID;
        }

        /// <summary>Adds an item to a folder of the bot's inventory; a wearable type makes it
        /// clothing or a body part.</summary>
        public LLUUID AddItem(LLUUID folder, string name, AssetType type, WearableType wearable)
        {
            InventoryItem item = NewItem(type, wearable);
            item.UUID = LLUUID.Random();
            item.AssetUUID = LLUUID.Random();
            item.ParentUUID = folder;
            item.Name = name;
            lock (this)
                inventory[item.UUID] = item;
            return item.UUID;
        }

        public void Wear(LLUUID item)
        {
            lock (this)
                worn.Add(item);
        }

        public Primitive AddPrim(string regionName, string name, LLVector3 position, LLVector3 scale, LLUUID texture)
        {
            Primitive prim = new Primitive();
            prim.ID = LLUUID.Random();
            prim.Name = name;
            prim.Position = position;
            prim.Scale = scale;
            prim.Textures = new LLObject.TextureEntry(texture);
            prim.Textures.FaceTextures[0] = new LLObject.TextureEntryFace(texture);
            lock (this)
            {
                Region region = RegionNamed(regionName);
                prim.LocalID = nextLocalID++;
                prim.RegionHandle = region.Handle;
                region.Prims[prim.LocalID] = prim;
                foreach (Session session in SessionsIn(region))
                    SendPrim(session, prim);
            }
            return prim;
        }

        #endregion

        #region Making the world act

        /// <summary>A resident arrives in a region (and is seen by the bots there).</summary>
        public void AddAvatar(string regionName, string name, LLVector3 position)
        {
            lock (this)
            {
                Body body = new Body();
                body.Who = Find(name, true);
                body.Region = RegionNamed(regionName);
                body.LocalID = nextLocalID++;
                body.Position = position;
                body.Region.Avatars.Add(body);
                foreach (Session session in SessionsIn(body.Region))
                    SendAvatar(session, body);
            }
        }

        public void MoveAvatar(string name, LLVector3 position)
        {
            lock (this)
                Move(BodyOf(name), position);
        }

        /// <summary>A resident sits down on a prim, or stands up with a local id of 0.</summary>
        public void SitAvatar(string name, uint primLocalID)
        {
            lock (this)
                SitBody(BodyOf(name), primLocalID);
        }

        public void RemoveAvatar(string name)
        {
            lock (this)
            {
                Body body = BodyOf(name);
                body.Region.Avatars.Remove(body);
                Kill(body.Region, body.LocalID);
            }
        }

        /// <summary>The bot is pushed off its seat.</summary>
        public void Unseat(string botName)
        {
            lock (this)
                SitBody(BodyOf(botName), 0);
        }

        /// <summary>A resident (or, with an object dialog kind, one of its objects) sends a bot an
        /// instant message of any dialog kind; returns the session id.</summary>
        public LLUUID SendIM(string fromName, string botName, string message, InstantMessageDialog dialog)
        {
            LLUUID session;
            lock (this)
            {
                InstantMessage im = new InstantMessage();
                im.FromAgentID = Find(fromName, true).Key;
                // the conversation of two residents keeps one session id
                byte[] from = im.FromAgentID.GetBytes(), bot = BodyOf(botName).Who.Key.GetBytes();
                for (int i = 0; i < 16; i++)
                    from[i] ^= bot[i];
                session = new LLUUID(from);
                im.FromAgentName = fromName;
                im.Dialog = dialog;
                im.Message = message;
                im.IMSessionID = session;
                Session to = BodyOf(botName).Session;
                im.ToAgentID = to.Body.Who.Key;
                offers[session] = im.FromAgentID;
                to.Net.Post(delegate { to.Net.Client.Self.RaiseInstantMessage(im); });
            }
            return session;
        }

        /// <summary>A resident says something in local chat, heard by the bots in its region.</summary>
        public void Say(string fromName, string message, ChatType type)
        {
            lock (this)
            {
                Resident who = Find(fromName, true);
                Body body = BodyOrNull(fromName);
                foreach (Session session in sessions)
                    if (body == null || session.Body.Region == body.Region)
                        Hear(session, message, type, fromName, who.Key, body == null ? LLVector3.Zero : body.Position);
            }
        }

        /// <summary>A resident selects (points at) an object.</summary>
        public void PointAt(string avatarName, LLUUID target)
        {
            lock (this)
            {
                Body body = BodyOf(avatarName);
                foreach (Session session in SessionsIn(body.Region))
                {
                    Session s = session;
                    LLUUID source = body.Who.Key;
                    s.Net.Post(delegate { s.Net.Client.Avatars.RaisePointAt(source, target, LLVector3d.Zero); });
                }
            }
        }

        /// <summary>An avatar now plays these animations (and no others).</summary>
        public void PlayAnimations(string avatarName, params LLUUID[] animations)
        {
            lock (this)
            {
                Body body = BodyOf(avatarName);
                foreach (Session session in SessionsIn(body.Region))
                {
                    Session s = session;
                    LLUUID avatar = body.Who.Key;
                    s.Net.Post(delegate { s.Net.Client.Avatars.RaiseAnimations(avatar, new List<LLUUID>(animations)); });
                }
            }
        }

        /// <summary>A script in a prim shows the bots of its region a dialog.</summary>
        public void ScriptDialog(Primitive prim, string ownerName, string message, int channel, params string[] buttons)
        {
            string[] owner = ownerName.Split(' ');
            lock (this)
            {
                // The dialog reaches every logged-in bot in every region. A script dialog on the
                // grid of the virtual world goes to one chosen avatar.
                foreach (Session session in sessions)
                {
                    Session s = session;
                    s.Net.Post(delegate { s.Net.Client.Self.RaiseScriptDialog(message, prim.Name, prim.ID, owner[0], owner[owner.Length - 1], channel, new List<string>(buttons)); });
                }
            }
        }

        /// <summary>A script in a prim asks the bots for permissions.</summary>
        public void ScriptQuestion(Primitive prim, string ownerName, ScriptPermission questions)
        {
            lock (this)
            {
                // Every logged-in bot is asked, wherever it is. A script on the grid of the
                // virtual world asks for permissions of one avatar.
                foreach (Session session in sessions)
                {
                    Session s = session;
                    s.Net.Post(delegate { s.Net.Client.Self.RaiseScriptQuestion(prim.ID, LLUUID.Random(), prim.Name, ownerName, questions); });
                }
            }
        }

        /// <summary>The appearance of a resident arrives: its visual parameters and texture data.</summary>
        public void SendAppearance(string name, byte[] visualParams, byte[] textureEntry)
        {
            AvatarAppearancePacket packet = new AvatarAppearancePacket();
            packet.ObjectData.TextureEntry = textureEntry;
            packet.VisualParam = new VisualParamBlock[visualParams.Length];
            for (int i = 0; i < visualParams.Length; i++)
            {
                packet.VisualParam[i] = new VisualParamBlock();
                packet.VisualParam[i].ParamValue = visualParams[i];
            }
            lock (this)
            {
                packet.Sender.ID = Find(name, true).Key;
                // The appearance goes to every bot, even one in another region from that resident
                // or where the resident is not present at all.
                foreach (Session session in sessions)
                    session.Net.Deliver(packet);
            }
        }

        public void SetFriendOnline(string name, bool isOnline)
        {
            lock (this)
            {
                LLUUID key = Find(name, true).Key;
                online.Remove(key);
                if (isOnline)
                    online.Add(key);
                foreach (Session session in sessions)
                {
                    foreach (FriendInfo friend in session.Net.Client.Friends.FriendsList())
                    {
                        if (friend.UUID == key)
                        {
                            FriendsManager manager = session.Net.Client.Friends;
                            FriendInfo f = friend;
                            session.Net.Post(delegate { manager.RaiseOnline(f, isOnline); });
                        }
                    }
                }
            }
        }

        /// <summary>The connection of a bot is lost, as when its region goes down.</summary>
        public void Disconnect(string botName)
        {
            Session session;
            lock (this)
            {
                session = BodyOf(botName).Session;
                Leave(session);
            }
            Record(session.Net, "is disconnected");
            session.Net.Disconnected(NetworkManager.DisconnectType.SimShutdown, "The region went down");
        }

        #endregion

        #region What the bots did

        /// <summary>The lines of what the bots asked of the grid, in order.</summary>
        public List<string> Log
        {
            get { lock (log) return new List<string>(log); }
        }

        /// <summary>Waits until a line of the log contains the text; false after the timeout.</summary>
        public bool WaitFor(string text, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            lock (log)
            {
                while (true)
                {
                    foreach (string line in log)
                        if (line.Contains(text))
                            return true;
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(log, left);
                }
            }
        }

        internal void Record(NetworkManager net, string what)
        {
            string line = net.Client.Self.Name + ": " + what;
            Console.WriteLine("[grid] " + line);
            lock (log)
            {
                log.Add(line);
                Monitor.PulseAll(log);
            }
        }

        #endregion

        #region Answering the bots

        internal void Login(NetworkManager net, LoginParams login)
        {
            Simulator sim;
            lock (this)
            {
                // Any non-empty first name, last name and password logs in, and a name the grid
                // has not seen becomes a new resident with StartBalance. The grid of the virtual
                // world itself checks the password against an existing account and refuses a wrong
                // one.
                if (String.IsNullOrEmpty(login.FirstName) || String.IsNullOrEmpty(login.LastName) || String.IsNullOrEmpty(login.Password))
                {
                    Console.WriteLine("[grid] refused a login for '" + login.FirstName + " " + login.LastName + "'");
                    net.LoggedIn(false, "Invalid name or password", null);
                    return;
                }
                Session session = new Session();
                session.Net = net;
                session.Login = login;
                session.Body = new Body();
                session.Body.Who = Find(login.FirstName + " " + login.LastName, true);
                session.Body.Session = session;
                session.Body.LocalID = nextLocalID++;
                session.Body.Position = new LLVector3(128, 128, 25);
                // A start name that matches no region, such as "home" or "last", lands the bot in
                // the first region added. The grid of the virtual world reads those two words as
                // the bot's home and its last place.
                Region region = regions[0];
                foreach (Region r in regions)
                    if (r.Name.ToLower() == login.Start.ToLower())
                        region = r;
                session.Body.Region = region;
                sessions.Add(session);

                AgentManager self = net.Client.Self;
                self.AgentID = session.Body.Who.Key;
                self.SessionID = LLUUID.Random();
                self.FirstName = login.FirstName;
                self.LastName = login.LastName;
                self.SimPosition = session.Body.Position;
                self.SittingOn = 0;
                self.Balance = session.Body.Who.Balance;

                InventoryManager inv = net.Client.Inventory;
                inv.Store = new InventoryStore();
                inv.Store.RootFolder = root;
                foreach (InventoryBase item in inventory.Values)
                    if (item is InventoryFolder)
                        inv.Store.Update(item);

                List<FriendInfo> list = new List<FriendInfo>();
                foreach (LLUUID key in friends)
                {
                    FriendInfo friend = new FriendInfo();
                    friend.UUID = key;
                    friend.IsOnline = online.Contains(key);
                    friend.CanSeeMeOnline = true;
                    list.Add(friend);
                }
                net.Client.Friends.Friends = list;

                sim = Enter(session, region);
                net.Connected = true;
            }
            Record(net, "logs in to " + sim.Name);
            net.LoggedIn(true, "Welcome", null);
        }

        internal void Logout(NetworkManager net)
        {
            lock (this)
            {
                Session session = SessionOf(net);
                if (session == null)
                    return;
                Leave(session);
            }
            Record(net, "logs out");
        }

        internal void Receive(NetworkManager net, Packet packet)
        {
            switch (packet.Type)
            {
                case PacketType.DirFindQuery:
                    DirFindQueryPacket find = (DirFindQueryPacket)packet;
                    string text = Helpers.FieldToUTF8String(find.QueryData.QueryText);
                    Record(net, "searches people for '" + text + "'");
                    DirPeopleReplyPacket reply = new DirPeopleReplyPacket();
                    reply.QueryData.QueryID = find.QueryData.QueryID;
                    List<DirPeopleReplyPacket.QueryRepliesBlock> found = new List<DirPeopleReplyPacket.QueryRepliesBlock>();
                    lock (this)
                    {
                        foreach (Resident resident in residents)
                        {
                            if (text.Trim() != "" && resident.Name.ToLower().Contains(text.Trim().ToLower()))
                            {
                                string[] names = resident.Name.Split(' ');
                                DirPeopleReplyPacket.QueryRepliesBlock block = new DirPeopleReplyPacket.QueryRepliesBlock();
                                block.AgentID = resident.Key;
                                block.FirstName = Helpers.StringToField(names[0]);
                                block.LastName = Helpers.StringToField(names.Length > 1 ? names[1] : "");
                                found.Add(block);
                            }
                        }
                    }
                    reply.QueryReplies = found.ToArray();
                    net.Deliver(reply);
                    break;
                case PacketType.AcceptFriendship:
                    LLUUID from = Offerer(((AcceptFriendshipPacket)packet).TransactionBlock.TransactionID);
                    lock (this)
                        friends.Add(from);
                    Record(net, "accepts the friendship of " + NameOf(from));
                    break;
                case PacketType.DeclineFriendship:
                    Record(net, "declines the friendship of " + NameOf(Offerer(((DeclineFriendshipPacket)packet).TransactionBlock.TransactionID)));
                    break;
                case PacketType.StartLure:
                    StartLurePacket lure = (StartLurePacket)packet;
                    Record(net, "offers a teleport to " + NameOf(lure.TargetData[0].TargetID) + ": " + Helpers.FieldToUTF8String(lure.Info.Message));
                    break;
                case PacketType.AgentFOV:
                    Record(net, "sets its field of view to " + ((AgentFOVPacket)packet).FOVBlock.VerticalAngle);
                    break;
                case PacketType.ScriptDialogReply:
                    ScriptDialogReplyPacket answer = (ScriptDialogReplyPacket)packet;
                    Record(net, "answers the dialog of " + NameOf(answer.Data.ObjectID) + " on channel " + answer.Data.ChatChannel + ": " + Helpers.FieldToUTF8String(answer.Data.ButtonLabel));
                    break;
                case PacketType.SoundTrigger:
                    Record(net, "plays sound " + ((SoundTriggerPacket)packet).SoundData.SoundID);
                    break;
                case PacketType.AgentSetAppearance:
                    AgentSetAppearancePacket looks = (AgentSetAppearancePacket)packet;
                    Record(net, "sets its appearance, height " + looks.AgentData.Size.Z.ToString("0.00"));
                    break;
                case PacketType.AgentIsNowWearing:
                    List<string> wearing = new List<string>();
                    foreach (AgentIsNowWearingPacket.WearableDataBlock block in ((AgentIsNowWearingPacket)packet).WearableData)
                        if (block.ItemID != LLUUID.Zero)
                            wearing.Add(NameOf(block.ItemID));
                    Record(net, "wears " + String.Join(", ", wearing.ToArray()));
                    break;
                case PacketType.MuteListRequest:
                    Record(net, "asks for its mute list");
                    MuteListUpdatePacket update = new MuteListUpdatePacket();
                    update.MuteData.Filename = Helpers.StringToField("mutes" + net.Client.Self.AgentID);
                    net.Deliver(update);
                    break;
                case PacketType.RequestXfer:
                    RequestXferPacket request = (RequestXferPacket)packet;
                    Record(net, "downloads " + Helpers.FieldToUTF8String(request.XferID.Filename));
                    lock (this)
                        SessionOf(net).Download = MuteListFile();
                    SendXfer(net, request.XferID.ID, 0);
                    break;
                case PacketType.ConfirmXferPacket:
                    XferIDBlock confirmed = ((ConfirmXferPacketPacket)packet).XferID;
                    if ((confirmed.Packet & 0x80000000) != 0)
                        Record(net, "confirms the download");
                    else
                    {
                        Record(net, "confirms packet " + confirmed.Packet + " of the download");
                        SendXfer(net, confirmed.ID, confirmed.Packet + 1);
                    }
                    break;
            }
        }

        internal void Chat(NetworkManager net, string message, int channel, ChatType type)
        {
            Record(net, type + " on channel " + channel + ": " + message);
            lock (this)
            {
                Session speaker = SessionOf(net);
                // Only channel 0 is passed on, and every bot in the speaker's region hears it
                // whatever the distance. Local chat on the grid of the virtual world reaches only
                // about 20 m, or 10 m for a whisper and 100 m for a shout.
                if (speaker == null || channel != 0)
                    return;
                foreach (Session session in SessionsIn(speaker.Body.Region))
                    Hear(session, message, type, net.Client.Self.Name, speaker.Body.Who.Key, speaker.Body.Position);
            }
        }

        internal void InstantMessage(NetworkManager net, LLUUID target, string message, LLUUID session, InstantMessageDialog dialog)
        {
            Record(net, dialog + " to " + NameOf(target) + ": " + message);
            lock (this)
            {
                foreach (Session s in sessions)
                {
                    // Only a plain message from an agent is passed on, and only to another
                    // logged-in bot. The grid of the virtual world also delivers the other dialog
                    // kinds, such as offers, and delivers messages to residents who are not bots.
                    if (s.Body.Who.Key == target && dialog == InstantMessageDialog.MessageFromAgent)
                    {
                        InstantMessage im = new InstantMessage();
                        im.FromAgentID = net.Client.Self.AgentID;
                        im.FromAgentName = net.Client.Self.Name;
                        im.ToAgentID = target;
                        im.Dialog = dialog;
                        im.IMSessionID = session;
                        im.Message = message;
                        Session to = s;
                        to.Net.Post(delegate { to.Net.Client.Self.RaiseInstantMessage(im); });
                    }
                }
            }
        }

        internal void GiveMoney(NetworkManager net, LLUUID target, int amount, MoneyTransactionType type)
        {
            int balance;
            lock (this)
            {
                Session session = SessionOf(net);
                // The amount is taken with no check of the payer's funds, so a balance can go
                // below zero. The grid of the virtual world refuses a payment larger than the
                // balance.
                session.Body.Who.Balance -= amount;
                balance = session.Body.Who.Balance;
                foreach (Resident resident in residents)
                    if (resident.Key == target)
                        resident.Balance += amount;
            }
            Record(net, "pays " + NameOf(target) + " L$" + amount);
            net.Post(delegate { net.Client.Self.RaiseBalance(balance); });
        }

        internal void Teleport(NetworkManager net, string regionName, LLVector3 position)
        {
            Simulator previous = net.CurrentSim;
            bool changed = false;
            lock (this)
            {
                Session session = SessionOf(net);
                Region region = null;
                foreach (Region r in regions)
                    if (r.Name.ToLower() == regionName.ToLower())
                        region = r;
                if (region == null)
                {
                    Record(net, "fails to teleport to unknown region " + regionName);
                    return;
                }
                Record(net, "teleports to " + region.Name + " " + position);
                if (region == session.Body.Region)
                {
                    Move(session.Body, position);
                    return;
                }
                // The region changes at once, and the bot hears only of the new simulator. The
                // grid of the virtual world sends a teleport through start, progress and finish
                // messages before the bot arrives.
                Leave(session);
                sessions.Add(session);
                session.Body.Position = position;
                session.Body.SittingOn = 0;
                Enter(session, region);
                changed = true;
            }
            if (changed)
                net.Post(delegate { net.SimChanged(previous); });
        }

        internal void AutoPilot(NetworkManager net, ulong globalX, ulong globalY, float z)
        {
            lock (this)
            {
                Session session = SessionOf(net);
                Region region = session.Body.Region;
                // Global coordinates become region coordinates by subtracting the region's corner
                // in metres. For a region at map X 1000, a globalX of 256128 gives 128. The avatar
                // is then placed at the target at once, while the grid of the virtual world walks
                // it there over time.
                LLVector3 target = new LLVector3((float)globalX - region.X * 256, (float)globalY - region.Y * 256, z);
                session.AutoPiloting = true;
                Record(net, "walks by auto-pilot to " + target);
                Move(session.Body, target);
            }
        }

        internal void AutoPilotCancel(NetworkManager net)
        {
            lock (this)
            {
                Session session = SessionOf(net);
                if (session == null || !session.AutoPiloting)
                    return;
                session.AutoPiloting = false;
            }
            Record(net, "stops the auto-pilot");
        }

        internal void RequestSit(NetworkManager net, LLUUID target)
        {
            Record(net, "asks to sit on " + NameOf(target));
            lock (this)
                SessionOf(net).PendingSit = target;
        }

        internal void Sit(NetworkManager net)
        {
            lock (this)
            {
                Session session = SessionOf(net);
                foreach (Primitive prim in session.Body.Region.Prims.Values)
                {
                    if (prim.ID == session.PendingSit)
                    {
                        Record(net, "sits on " + prim.Name);
                        SitBody(session.Body, prim.LocalID);
                        return;
                    }
                }
                Record(net, "finds nothing to sit on");
            }
        }

        internal void Stand(NetworkManager net)
        {
            Record(net, "stands up");
            lock (this)
                SitBody(SessionOf(net).Body, 0);
        }

        internal void Touch(NetworkManager net, uint localID)
        {
            // A touch is only logged. On the grid of the virtual world it reaches the scripts in
            // the prim.
            Record(net, "touches " + NameOf(localID));
        }

        internal void SetName(NetworkManager net, uint localID, string name)
        {
            Record(net, "names " + NameOf(localID) + " '" + name + "'");
            lock (this)
            {
                Primitive prim = PrimOrNull(localID);
                if (prim != null)
                    prim.Name = name;
            }
        }

        internal void SetTextures(NetworkManager net, uint localID, LLObject.TextureEntry textures)
        {
            // The textures are only logged, and the prim keeps the ones it had. The grid of the
            // virtual world applies them and shows the change to every viewer.
            Record(net, "textures " + NameOf(localID) + " with " + textures.DefaultTexture.TextureID);
        }

        internal void Delete(NetworkManager net, uint localID)
        {
            Record(net, "deletes " + NameOf(localID));
            lock (this)
            {
                foreach (Region region in regions)
                {
                    if (region.Prims.Remove(localID))
                        Kill(region, localID);
                }
            }
        }

        internal bool FindRegion(string name, out GridRegion found)
        {
            found = new GridRegion();
            lock (this)
            {
                foreach (Region region in regions)
                {
                    if (region.Name.ToLower() == name.ToLower())
                    {
                        found.Name = region.Name;
                        found.X = region.X;
                        found.Y = region.Y;
                        found.RegionHandle = region.Handle;
                        found.MapImageID = region.MapImageID;
                        return true;
                    }
                }
            }
            return false;
        }

        internal void JoinGroup(NetworkManager net, LLUUID group, bool join)
        {
            Record(net, (join ? "joins group " : "leaves group ") + GroupName(group));
            Dictionary<LLUUID, Group> current = new Dictionary<LLUUID, Group>();
            lock (this)
            {
                Session session = SessionOf(net);
                session.Groups.Remove(group);
                if (join)
                    session.Groups.Add(group);
                foreach (LLUUID id in session.Groups)
                {
                    Group g = new Group();
                    g.ID = id;
                    g.Name = groups[id];
                    current[id] = g;
                }
            }
            net.Post(delegate { net.Client.Groups.RaiseCurrentGroups(current); });
        }

        internal List<DirectoryManager.GroupSearchData> SearchGroups(NetworkManager net, string text)
        {
            Record(net, "searches groups for '" + text + "'");
            List<DirectoryManager.GroupSearchData> found = new List<DirectoryManager.GroupSearchData>();
            lock (this)
            {
                foreach (KeyValuePair<LLUUID, string> group in groups)
                {
                    if (group.Value.ToLower().Contains(text.Trim().ToLower()))
                    {
                        DirectoryManager.GroupSearchData data = new DirectoryManager.GroupSearchData();
                        data.GroupID = group.Key;
                        data.GroupName = group.Value;
                        found.Add(data);
                    }
                }
            }
            return found;
        }

        internal byte[] Texture(NetworkManager net, LLUUID id)
        {
            Record(net, "downloads texture " + id);
            lock (this)
                return textures.ContainsKey(id) ? textures[id] : new byte[0];
        }

        internal List<InventoryBase> FolderContents(NetworkManager net, LLUUID folder)
        {
            Record(net, "opens folder " + NameOf(folder));
            List<InventoryBase> contents = new List<InventoryBase>();
            lock (this)
            {
                foreach (InventoryBase item in inventory.Values)
                    if (item.ParentUUID == folder)
                        contents.Add(item);
            }
            return contents;
        }

        internal bool RemoveFolder(NetworkManager net, LLUUID folder)
        {
            Record(net, "deletes folder " + NameOf(folder));
            lock (this)
            {
                if (!(inventory.ContainsKey(folder) && inventory[folder] is InventoryFolder))
                    return false;
                RemoveTree(folder);
            }
            return true;
        }

        internal InventoryItem CreateItem(NetworkManager net, byte[] data, string name, AssetType type, LLUUID folder)
        {
            Record(net, "creates " + type + " '" + name + "' in " + NameOf(folder) + " (" + data.Length + " bytes)");
            // The data is only counted in the log line. The new item gets a random asset key and
            // its content is not kept, while the grid of the virtual world stores the uploaded
            // data as the item's asset.
            LLUUID id = AddItem(folder, name, type, WearableType.Invalid);
            lock (this)
                return (InventoryItem)inventory[id];
        }

        internal void Rez(NetworkManager net, InventoryItem item, LLVector3 position, LLQuaternion rotation)
        {
            Record(net, "rezzes " + item.Name + " at " + position);
            // A bare prim is made that carries only the item's name, position and rotation. The
            // grid of the virtual world rezzes the object stored in the item's asset, with its own
            // shape and contents.
            Primitive prim = new Primitive();
            prim.ID = LLUUID.Random();
            prim.Name = item.Name;
            prim.Position = position;
            prim.Rotation = rotation;
            prim.Flags = LLObject.ObjectFlags.CreateSelected;
            prim.Textures.FaceTextures[0] = new LLObject.TextureEntryFace(LLUUID.Zero);
            lock (this)
            {
                Region region = SessionOf(net).Body.Region;
                prim.LocalID = nextLocalID++;
                prim.RegionHandle = region.Handle;
                region.Prims[prim.LocalID] = prim;
                foreach (Session session in SessionsIn(region))
                    SendPrim(session, prim);
            }
        }

        internal void SendWearables(NetworkManager net)
        {
            Record(net, "asks for its worn items");
            AgentWearablesUpdatePacket packet = new AgentWearablesUpdatePacket();
            List<AgentWearablesUpdatePacket.WearableDataBlock> blocks = new List<AgentWearablesUpdatePacket.WearableDataBlock>();
            lock (this)
            {
                foreach (LLUUID id in worn)
                {
                    InventoryWearable item = inventory.ContainsKey(id) ? inventory[id] as InventoryWearable : null;
                    if (item == null)
                        continue;
                    AgentWearablesUpdatePacket.WearableDataBlock block = new AgentWearablesUpdatePacket.WearableDataBlock();
                    block.ItemID = item.UUID;
                    block.WearableType = (byte)item.WearableType;
                    blocks.Add(block);
                }
            }
            packet.WearableData = blocks.ToArray();
            net.Deliver(packet);
        }

        internal void WearOutfit(NetworkManager net, LLUUID folder)
        {
            Record(net, "wears the outfit " + NameOf(folder));
            lock (this)
            {
                foreach (InventoryBase item in inventory.Values)
                {
                    InventoryWearable wearable = item as InventoryWearable;
                    if (wearable == null || wearable.ParentUUID != folder)
                        continue;
                    worn.RemoveAll(delegate(LLUUID id) { return inventory.ContainsKey(id) && inventory[id] is InventoryWearable && ((InventoryWearable)inventory[id]).WearableType == wearable.WearableType; });
                    worn.Add(wearable.UUID);
                }
            }
            SendWearables(net);
        }

        /// <summary>The name of a resident, group, prim or inventory entry of that key, or the key.</summary>
        public string NameOf(LLUUID id)
        {
            lock (this)
            {
                foreach (Resident resident in residents)
                    if (resident.Key == id)
                        return resident.Name;
                if (groups.ContainsKey(id))
                    return groups[id];
                foreach (Region region in regions)
                    foreach (Primitive prim in region.Prims.Values)
                        if (prim.ID == id)
                            return prim.Name;
                if (id != null && inventory.ContainsKey(id))
                    return inventory[id].Name;
            }
            return id == null ? "nobody" : id.ToString();
        }

        internal string NameOf(uint localID)
        {
            lock (this)
            {
                Primitive prim = PrimOrNull(localID);
                return prim == null ? "object " + localID : prim.Name;
            }
        }

        internal string GroupName(LLUUID group)
        {
            lock (this)
                return groups.ContainsKey(group) ? groups[group] : group.ToString();
        }

        #endregion

        #region Inside the grid (callers hold the lock)

        private Resident Find(string name, bool create)
        {
            foreach (Resident resident in residents)
                if (resident.Name.ToLower() == name.Trim().ToLower())
                    return resident;
            if (!create)
                return null;
            Resident added = new Resident();
            added.Key = LLUUID.Random();
            added.Name = name.Trim();
            added.Balance = StartBalance;
            residents.Add(added);
            return added;
        }

        private Region RegionNamed(string name)
        {
            foreach (Region region in regions)
                if (region.Name.ToLower() == name.ToLower())
                    return region;
            throw new ArgumentException("no region " + name);
        }

        private Body BodyOrNull(string name)
        {
            foreach (Region region in regions)
                foreach (Body body in region.Avatars)
                    if (body.Who.Name.ToLower() == name.Trim().ToLower())
                        return body;
            return null;
        }

        private Body BodyOf(string name)
        {
            Body body = BodyOrNull(name);
            if (body == null)
                throw new ArgumentException(name + " is not in world");
            return body;
        }

        private Session SessionOf(NetworkManager net)
        {
            foreach (Session session in sessions)
                if (session.Net == net)
                    return session;
            return null;
        }

        private List<Session> SessionsIn(Region region)
        {
            List<Session> list = new List<Session>();
            foreach (Session session in sessions)
                if (session.Body.Region == region)
                    list.Add(session);
            return list;
        }

        private Primitive PrimOrNull(uint localID)
        {
            foreach (Region region in regions)
                if (region.Prims.ContainsKey(localID))
                    return region.Prims[localID];
            return null;
        }

        private LLUUID Offerer(LLUUID session)
        {
            lock (this)
                return offers.ContainsKey(session) ? offers[session] : session;
        }

        private static InventoryItem NewItem(AssetType type, WearableType wearable)
        {
            if (wearable != WearableType.Invalid)
            {
                InventoryWearable item = new InventoryWearable();
                item.WearableType = wearable;
                return item;
            }
            switch (type)
            {
                case AssetType.Notecard: return new InventoryNotecard();
                case AssetType.Object: return new InventoryObject();
                case AssetType.Texture: return new InventoryTexture();
                case AssetType.Landmark: return new InventoryLandmark();
                case AssetType.LSLText: return new InventoryLSL();
                case AssetType.Sound: return new InventorySound();
                case AssetType.Animation: return new InventoryAnimation();
                case AssetType.Gesture: return new InventoryGesture();
                case AssetType.CallingCard: return new InventoryCallingCard();
                default: return new InventoryItem();
            }
        }

        private void RemoveTree(LLUUID id)
        {
            inventory.Remove(id);
            foreach (InventoryBase child in new List<InventoryBase>(inventory.Values))
                if (child.ParentUUID == id)
                    RemoveTree(child.UUID);
        }

        /// <summary>Sends one packet of the file being downloaded: 1000 bytes at the most, the
        /// last marked with the high bit of its number.</summary>
        private void SendXfer(NetworkManager net, ulong id, uint number)
        {
            SendXferPacketPacket data = new SendXferPacketPacket();
            data.XferID.ID = id;
            lock (this)
            {
                byte[] file = SessionOf(net).Download;
                int start = (int)number * 1000;
                int length = Math.Min(1000, file.Length - start);
                data.XferID.Packet = start + length < file.Length ? number : number | 0x80000000;
                data.DataPacket.Data = new byte[length];
                Array.Copy(file, start, data.DataPacket.Data, 0, length);
            }
            net.Deliver(data);
        }

        /// <summary>The mute list file as the grid sends it: its length, then a line a muted
        /// resident ("type key name|flags").</summary>
        private byte[] MuteListFile()
        {
            StringBuilder text = new StringBuilder();
            lock (this)
            {
                foreach (LLUUID key in mutes)
                    text.Append("1 " + key + " " + NameOf(key) + "|0\n");
            }
            byte[] body = Encoding.UTF8.GetBytes(text.ToString());
            byte[] file = new byte[body.Length + 4];
            BitConverter.GetBytes(body.Length).CopyTo(file, 0);
            body.CopyTo(file, 4);
            return file;
        }

        /// <summary>Puts a bot into a region: its view of the region, its avatar and the others
        /// present, and the prims.</summary>
        private Simulator Enter(Session session, Region region)
        {
            Simulator sim = new Simulator();
            sim.Name = region.Name;
            sim.Handle = region.Handle;
            sim.Connected = true;
            NetworkManager net = session.Net;
            net.CurrentSim = sim;
            net.Client.Self.SimPosition = session.Body.Position;
            net.Client.Self.SittingOn = 0;
            session.Body.Region = region;
            region.Avatars.Add(session.Body);
            foreach (Body body in region.Avatars)
            {
                SendAvatar(session, body);
                SendUpdate(session, body);
            }
            foreach (Primitive prim in region.Prims.Values)
                SendPrim(session, prim);
            foreach (Session other in SessionsIn(region))
                if (other != session)
                    SendAvatar(other, session.Body);
            return sim;
        }

        private void Leave(Session session)
        {
            sessions.Remove(session);
            session.Body.Region.Avatars.Remove(session.Body);
            Kill(session.Body.Region, session.Body.LocalID);
        }

        private void SendAvatar(Session session, Body body)
        {
            Avatar avatar = new Avatar();
            avatar.ID = body.Who.Key;
            avatar.Name = body.Who.Name;
            avatar.LocalID = body.LocalID;
            avatar.Position = body.Position;
            avatar.SittingOn = body.SittingOn;
            avatar.ParentID = body.SittingOn;
            avatar.RegionHandle = body.Region.Handle;
            NetworkManager net = session.Net;
            net.Post(delegate
            {
                avatar.CurrentSim = net.CurrentSim;
                net.Objects.RaiseNewAvatar(avatar);
            });
        }

        private void SendPrim(Session session, Primitive prim)
        {
            Primitive copy = prim.Copy();
            NetworkManager net = session.Net;
            net.Post(delegate { net.Objects.RaiseNewPrim(copy); });
        }

        private void Kill(Region region, uint localID)
        {
            foreach (Session session in SessionsIn(region))
            {
                NetworkManager net = session.Net;
                net.Post(delegate { net.Objects.RaiseKilled(localID); });
            }
        }

        private void Move(Body body, LLVector3 position)
        {
            body.Position = position;
            if (body.Session != null)
                body.Session.Net.Client.Self.SimPosition = position;
            foreach (Session session in SessionsIn(body.Region))
                SendUpdate(session, body);
        }

        /// <summary>An avatar's update (its place in the region) to one bot.</summary>
        private void SendUpdate(Session session, Body body)
        {
            ObjectUpdate update = new ObjectUpdate();
            update.Avatar = true;
            update.LocalID = body.LocalID;
            update.Position = body.Position;
            update.Rotation = LLQuaternion.Identity;
            NetworkManager net = session.Net;
            net.Post(delegate { net.Objects.RaiseUpdate(update); });
        }

        /// <summary>Seats an avatar on a prim (its position then counts from the seat) or, with 0,
        /// stands it up beside the seat.</summary>
        private void SitBody(Body body, uint seat)
        {
            Primitive old = PrimOrNull(body.SittingOn);
            body.SittingOn = seat;
            // A seated avatar is set 0.5 m above the seat, and a standing one is set 1 m along X
            // from the seat it left. The grid of the virtual world uses the prim's sit target and
            // its own standing place instead of these fixed offsets.
            body.Position = seat != 0 ? new LLVector3(0, 0, 0.5f) : (old != null ? old.Position + new LLVector3(1, 0, 0) : body.Position);
            LLVector3 position = body.Position;
            if (body.Session != null)
            {
                body.Session.Net.Client.Self.SittingOn = seat;
                body.Session.Net.Client.Self.SimPosition = position;
            }
            foreach (Session session in SessionsIn(body.Region))
            {
                NetworkManager net = session.Net;
                uint avatar = body.LocalID;
                net.Post(delegate { net.Objects.RaiseSitChanged(avatar, seat, position); });
            }
            // A seat change comes with a full update of the avatar, which the library reports
            // as the avatar anew.
            foreach (Session session in SessionsIn(body.Region))
                if (session != body.Session)
                    SendAvatar(session, body);
        }

        private void Hear(Session session, string message, ChatType type, string fromName, LLUUID id, LLVector3 position)
        {
            NetworkManager net = session.Net;
            net.Post(delegate { net.Client.Self.RaiseChat(message, type, ChatSourceType.Agent, fromName, id, position); });
        }

        #endregion
    }
}
