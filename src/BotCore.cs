/*
 * Runs a scripted avatar that obeys its owner through chat, instant messages, MSN or a user
 * interface. The constructor builds the custom and stock managers, registers Command subclasses
 * found by reflection, starts a half-second follow and re-sit timer, and subscribes to chat, IM,
 * dialog, directory, grid and money events. Owner text is split into words and passed to the
 * command whose name matches the leading slash token, and CommandReply sends the answer back over
 * the channel the request came in on. Name and group lookups are asynchronous: FindPeople and
 * FindGroupNameAction queue a waiter under a query id, and the directory reply handlers later pair
 * the reply with that waiter and carry out its stored action. SimPrims and AvatarList are shared
 * by the seat, position and rotation helpers, by the event handlers and by the timer thread, and
 * are read under locks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using libsecondlife;
using libsecondlife.Packets;
using Professionalbot;
using System.Timers;
using System.Threading;
using System.Xml;
using System.Diagnostics;


namespace RenriVex
{
    /// <summary>
    /// Extends the library client. The constructor replaces Network and Inventory with objects
    /// taken from the custom managers, so every callback registered on Network after that point
    /// goes through TBNetworkManager.
    /// </summary>
    public class BotCore : SecondLife
    {

        public TBObjectManager Objects;
        public TBAppearanceManager Appearance;
        public TBAnimationManager Animations;
        public TBStateManager States;
        public TBNetworkManager Networking;
        public TBInventoryManager InventoryManagement;
        public TBTextureManager Textures;
        public libsecondlife.InventoryTools InventoryTool;

        /// <summary>
        /// Sets up follow hysteresis. The timer starts autopilot when the target is more than 5 m
        /// away and cancels it when the target is under 2 m (FOLLOW_DISTANCE-3). Between 2 and 5 m
        /// it leaves the current movement as it is.
        /// </summary>
        private const float FOLLOW_DISTANCE = 5f;        
        /// <summary>
        /// Read once, from the PandoraUrl application setting, when the class is first used. The
        /// built-in address is used when that key is absent.
        /// </summary>
        private static readonly string PANDORA_URL = System.Configuration.ConfigurationManager.AppSettings["PandoraUrl"] ?? "http://www.pandorabots.com/pandora/talk-xml";

        public delegate void SLBOTCallback(SLBOTEventType what, object data);

        /// <summary>
        /// Carries log lines, online/offline changes, money, chat, IMs, wearable keys, inventory
        /// downloads and dialog boxes. The data object is a string, a string[], an InstantMessage,
        /// an LLUUID[] or a folder object, depending on the event type.
        /// </summary>
        public event SLBOTCallback OnBotEvent;

        /// <summary>
        /// Holds one prim table per simulator, keyed by local id. The seat, touch, dialog-reply and
        /// global-coordinate helpers read it under a lock on the outer dictionary.
        /// </summary>
        public Dictionary<Simulator, Dictionary<uint, Primitive>> SimPrims = new Dictionary<Simulator, Dictionary<uint, Primitive>>();

        /// <summary>
        /// Added to sim-local X and Y to form the global coordinates the timer passes to AutoPilot.
        /// </summary>
        public int regionX, regionY;

        /// <summary>
        /// Fires every 500 ms on a thread-pool thread, so its handler runs alongside the network
        /// callbacks and shares AvatarList, SimPrims and botfollow with them.
        /// </summary>
        System.Timers.Timer followtimer = new System.Timers.Timer(500);
        public msnconnect MSNConnection = null;
                       

        /// <summary>
        /// Dictionary of avatars this bot can see
        /// </summary>
        public Dictionary<uint, Avatar> AvatarList = new Dictionary<uint, Avatar>();
        /// <summary>
        /// Replaced as a whole by each current-groups reply, not merged.
        /// </summary>
        public Dictionary<LLUUID, Group> GroupList = new Dictionary<LLUUID, Group>();

        // commands that can be executed by this program
        public SortedDictionary<string, Command> Commands = new SortedDictionary<string, Command>();
        
        /// <summary>
        /// Holds the follow target. The timer reads pos and enabled, Follow fills it from
        /// AvatarList, and the owner's stop command clears enabled and available.
        /// </summary>
        public thFollow botfollow = new thFollow();

        // finding people
        List<findpeoplewaiter> FindPeopleRequestsWaiting = new List<findpeoplewaiter>();

        // finding groups;
        List<findgroupwaiter> FindGroupRequestsWaiting = new List<findgroupwaiter>();

        // stuff that happens in the sl world
        public List<AgentPointsAt> AgentsPointingAt = new List<AgentPointsAt>();
        /// <summary>
        /// Each active entry has every chat line (or script dialog) copied to its own channel.
        /// Entries on dead MSN sessions are pruned when the next chat line or dialog arrives.
        /// </summary>
        public List<SLChatListener> SLChatListeners = new List<SLChatListener>();
        public List<SLDialogListener> SLDialogListeners = new List<SLDialogListener>();
        public List<InventoryBase> InventoriesFound = new List<InventoryBase>();

        /// <summary>
        /// Lists pending script dialogs the user can answer. Each entry's ID is the reply number
        /// shown to the user, and Self_OnScriptDialog keeps IDs unique within the list.
        /// </summary>
        public List<DialogReplyData> DialogReplyDataList = new List<DialogReplyData>();
        public string Firstname = "", Lastname = "", Password = "", BotOwner = "";
        /// <summary>
        /// Stays Zero until a BotOwner people search resolves it. Until then, IMs from objects are
        /// never treated as owner commands.
        /// </summary>
        public LLUUID BotOwnerKey = LLUUID.Zero;

        /// <summary>
        /// Region name that Grid_OnGridRegion compares against. When a matching region reply
        /// arrives, its handle is stored in searchRegionHandle.
        /// </summary>
        string currentDirSearchRegionName = "";
        public string curDirectory = "/";
        public LLUUID curDirectoryID = LLUUID.Zero;
        
        /// <summary>
        /// Counter turned into a query LLUUID. Each FindPeople call takes the next value, so
        /// replies can be paired with their waiter.
        /// </summary>
        ulong SearchID = 0;

        ulong searchRegionHandle = 0;

        /// <summary>
        /// Seat the bot should stay on. While forceresit is true, the timer sits the bot back on it
        /// whenever it is seated elsewhere or standing. Zero turns this off.
        /// </summary>
        public LLUUID sittarget = LLUUID.Zero;
        public uint SitAfterPlace = 0;
        public uint SitAfterUserID = 0;

        public string lastobjectsearch = "";
        public List<LLUUID> sitlocations = new List<LLUUID>();
        public bool justrezzedmap = false;

        public bool forceresit = true;

        /// <summary>
        /// Heading in degrees, as given to SetHeadingRotation. UpdateRotation converts it before
        /// sending a movement update.
        /// </summary>
        public double BotRotation = 0;

        string pandorabotid = "";
        bool pandoraenabled = false;
        /// <summary>
        /// Only one clone request can be pending at a time. clonesender is the avatar asked for
        /// consent and clonerecipient is the user told of the answer. Both go back to Zero once the
        /// avatar answers.
        /// </summary>
        LLUUID clonesender = LLUUID.Zero;
        LLUUID clonerecipient = LLUUID.Zero;
        
        public BotCore()
        {
            // Networking must be built first because Network is taken from it. Every manager below
            // is handed this instance.
            Networking = new TBNetworkManager(this);
            Network = Networking.GetNetworkManager(); // Overriden for events
            Settings = new Settings(this);
            Parcels = new ParcelManager(this);
            Self = new AgentManager(this);
            Avatars = new AvatarManager(this);
            Friends = new FriendsManager(this);
            Grid = new GridManager(this);
            Objects = new TBObjectManager(this); // Custom
            Groups = new GroupManager(this);
            Assets = new AssetManager(this);
            Appearance = new TBAppearanceManager(this, Assets);
            InventoryManagement = new TBInventoryManager(this);
            // Inventory is taken from InventoryManagement rather than built on its own, so it must
            // come after that line.
            Inventory = InventoryManagement.GetInventoryManager();
            Directory = new DirectoryManager(this);
            Terrain = new TerrainManager(this);
            Throttle = new AgentThrottle(this);
            Animations = new TBAnimationManager(this);
            States = new TBStateManager(this);
            Textures = new TBTextureManager(this);
            InventoryTool = new InventoryTools(this);

            // Turns raw network notifications into LOGMSG, ONLINE and OFFLINE bot events through
            // Networking_OnNetworkEvent.
            Networking.OnNetworkEvent += new TBNetworkManager.NetworkEventHandler(Networking_OnNetworkEvent);
            
            // Commands are built before any of the event handlers below are attached. Each command
            // constructor receives this instance while those handlers are still unhooked.
            ProcessAssemblies(System.Reflection.Assembly.GetExecutingAssembly());

#region follow
            // Each tick does nothing until the bot is connected. It then steers toward the follow
            // target and restores the seat when forceresit is on.
            followtimer.Elapsed += delegate(object e, ElapsedEventArgs a)
            {
                if (Network.Connected)
                {
                    if (botfollow.enabled)
                    {
                        if (LLVector3.Dist(botfollow.pos, Self.SimPosition) > FOLLOW_DISTANCE)
                        {
                            LLVector3 destpos = botfollow.pos;
                            // The (ulong) casts drop the fraction before the region offset is
                            // added. With pos.X 12.7 and regionX 256000, the target X becomes
                            // 256012.
                            Self.AutoPilot((ulong)destpos.X + (ulong)regionX, (ulong)destpos.Y + (ulong)regionY, destpos.Z);
                        }
                        
                        // Cancels autopilot once the bot is within 2 m, so it stops short of the
                        // followed avatar instead of walking into it.
                        if (LLVector3.Dist(botfollow.pos, Self.SimPosition) < (FOLLOW_DISTANCE-3))
                        {
                            Self.AutoPilotCancel();
                        }

                    }
                    // Compares the key of the prim under the bot with sittarget and sits again
                    // when they differ. A bot that has been stood up or moved returns to its seat
                    // on the next tick.
                    if (forceresit)
                    {
                        if (SeatKey(Self.SittingOn) != sittarget && sittarget != LLUUID.Zero)
                        {
                            AvSit(sittarget, LLVector3.Zero);
                        }
                    }
                }
            };
            // Started in the constructor, before login. The Network.Connected check keeps the
            // handler idle until a session exists.
            followtimer.Start();
#endregion
            
            // Raw packet callback. People search results arrive here and are matched to FindPeople
            // waiters by query id.
            Network.RegisterCallback(PacketType.DirPeopleReply, DirPeopleReplyHandler);
            Self.OnScriptDialog += new AgentManager.ScriptDialogCallback(Self_OnScriptDialog);
            Self.OnScriptQuestion += new AgentManager.ScriptQuestionCallback(Self_OnScriptQuestion);

            Avatars.OnPointAt += new AvatarManager.PointAtCallback(avClient_OnPointAt);

            // instant messages
            Self.OnInstantMessage += new AgentManager.InstantMessageCallback(Self_OnInstantMessage);

            // normal chat
            Self.OnChat += new AgentManager.ChatCallback(Self_OnChat);

            // Every balance change is reported as a string through the same MONEYUPDATE event used
            // for explicit balance replies.
            Self.OnBalanceUpdated += delegate(int newBalance)
            {
                BotEvent(SLBOTEventType.MONEYUPDATE, newBalance.ToString());
            };

            Self.OnMoneyBalanceReplyReceived += new AgentManager.MoneyBalanceReplyCallback(Self_OnMoneyBalanceReplyReceived);

            Directory.OnDirGroupsReply += new DirectoryManager.DirGroupsReplyCallback(Directory_OnDirGroupsReply);
            Groups.OnCurrentGroups += new GroupManager.CurrentGroupsCallback(Groups_OnCurrentGroups);
            // Region replies resolve currentDirSearchRegionName to a region handle.
            Grid.OnGridRegion += new GridManager.GridRegionCallback(Grid_OnGridRegion);
            Avatars.OnAvatarNames += new AvatarManager.AvatarNamesCallback(Avatars_OnAvatarNames);
            InventoryManagement.OnFolderDownloadReceived += new TBInventoryManager.FolderDownloadReceivedHandler(InventoryManagement_OnFolderDownloadReceived);

            // General
            Settings.LOGIN_SERVER = "https://login.agni.lindenlab.com/cgi-bin/login.cgi";
            Settings.DEBUG = false;
            Settings.SEND_AGENT_UPDATES = true;
            Settings.ALWAYS_REQUEST_OBJECTS = true;
            Settings.ALWAYS_DECODE_OBJECTS = true;
            Settings.MULTIPLE_SIMS = false;
            Settings.OBJECT_TRACKING = false;

            // The timeout is in milliseconds, so 120 * 1000 gives two minutes for login.
            Settings.LOGIN_TIMEOUT = 120 * 1000;

            // Wind, cloud and land bandwidth are set to zero and almost all of it goes to the task
            // (object) channel. This fits ALWAYS_REQUEST_OBJECTS above, since the seat and
            // position helpers depend on object data.
            Throttle.Wind = 0.0f;
            Throttle.Cloud = 0.0f;
            Throttle.Land = 0.0f;
            Throttle.Task = 1000000.0f;
        }

        /// <summary>
        /// Finishes a group search started by FindGroupNameAction. It finds the waiter with this
        /// query id and applies the stored join, leave or invite action to the matching groups.
        /// </summary>
        void Directory_OnDirGroupsReply(LLUUID queryid, List<DirectoryManager.GroupSearchData> matchedGroups)
        {
            findgroupwaiter rw = new findgroupwaiter();
            bool found=false;
            // Finds the waiter whose key equals this reply's query id. Replies for unknown queries
            // leave everything untouched.
            foreach (findgroupwaiter w in FindGroupRequestsWaiting)
            {
                if (queryid == w.key)
                {
                    rw = w;
                    found = true;
                    break;
                }
            }
            if (found)
            {
                // The waiter is removed before acting, so a second reply with the same query id
                // finds no waiter and is ignored.
                FindGroupRequestsWaiting.Remove(rw);
                foreach (DirectoryManager.GroupSearchData g in matchedGroups)
                {
                    // Only exact names count, ignoring case and outer spaces. Every matching group
                    // in the reply receives the action.
                    if (g.GroupName.ToLower().Trim() == rw.name.ToLower().Trim())
                    {
                        switch (rw.action)
                        {
                            case GroupFindAction.Join:
                                Groups.RequestJoinGroup(g.GroupID);
                                break;
                            case GroupFindAction.Leave:
                                Groups.LeaveGroup(g.GroupID);
                                break;
                            // An invite needs the invitee's key, so it chains a people search. The
                            // parameters hold the first and last name, and the group id travels as
                            // text to the GroupInvite case of DirPeopleReplyHandler.
                            case GroupFindAction.Invite:
                                FindPeople(rw.parameters[0] + " " + rw.parameters[1], PeopleFindAction.GroupInvite, new CommunicationInfo(CommunicationType.UserInterface), new string[] { g.GroupID.ToString() });
                                break;
                        }
                    }
                }
            }
        }

        void Grid_OnGridRegion(GridRegion region)
        {
            // the name is empty until you request it a few times from the simulator: such a reply is skipped
            if (region.Name == null || region.Name == "")
            {
                return;
            }
            // The comparison ignores case, and only a region with that name updates
            // searchRegionHandle.
            if (region.Name.ToLower() == currentDirSearchRegionName.ToLower())
            {
                searchRegionHandle = region.RegionHandle;
                Console.WriteLine("Resolved " + currentDirSearchRegionName + " to region handle " + searchRegionHandle.ToString());
            }
        }

        void Self_OnScriptQuestion(Simulator sim, LLUUID taskID, LLUUID itemID, string objectName, string objectOwner, ScriptPermission questions)
        {
            // questions must equal TriggerAnimation exactly. A request that combines it with other
            // permissions is a different flag value and gets no reply.
            if (questions == ScriptPermission.TriggerAnimation) // auto reply, do this only for animation permission
            {
                Self.ScriptQuestionReply(Network.CurrentSim, itemID, taskID, ScriptPermission.TriggerAnimation);
            }
        }

        void Groups_OnCurrentGroups(Dictionary<LLUUID, Group> cgroups)
        {
            GroupList = cgroups;
        }

        /// <summary>
        /// Each dialog type is tested by its own if, so one message can reach several branches. A
        /// MessageFromAgent is raised as an event, checked as a clone answer and checked as an
        /// owner command.
        /// </summary>
        void Self_OnInstantMessage(InstantMessage im, Simulator simulator)
        {
            // Group invitations are answered at once. They are accepted when the sender's name
            // equals BotOwner (ignoring case) and declined otherwise.
            if (im.Dialog == InstantMessageDialog.GroupInvitation)
            {
                InstantMessageDialog reply = InstantMessageDialog.GroupInvitationDecline;
                // accept group invitations from the owner only
                if (im.FromAgentName.ToLower() == BotOwner.ToLower())
                {
                    reply = InstantMessageDialog.GroupInvitationAccept;
                }

                Self.InstantMessage(this.ToString(),
                                    im.FromAgentID,
                                    "",
                                    im.IMSessionID,
                                    reply,
                                    InstantMessageOnline.Online, LLVector3.Zero,
                                    LLUUID.Zero,
                                    new byte[0]);
            }
            if (im.Dialog == InstantMessageDialog.MessageFromAgent)
            {
                OnBotEvent(SLBOTEventType.INSTANTMESSAGE, im);
            }
            if (im.Dialog == InstantMessageDialog.TaskInventoryOffered)
            {
                InstantMessageDialog reply = InstantMessageDialog.TaskInventoryAccepted;
                // Object inventory offers are accepted unless the state manager reports the bot as
                // busy.
                if (States.IsBusy())
                {
                    reply = InstantMessageDialog.TaskInventoryDeclined;
                }
                // The root folder's key goes in the binary bucket as the folder for the accepted
                // items.
                Self.InstantMessage(Self.FirstName + " " + Self.LastName,
                                    im.FromAgentID,
                                    string.Empty,
                                    im.IMSessionID,
                                    reply, 
                                    InstantMessageOnline.Offline,
                                    Self.SimPosition,
                                    LLUUID.Zero,
                                    InventoryManagement.Inventory.Store.RootFolder.UUID.GetBytes());
            }
            if (im.Dialog == InstantMessageDialog.FriendshipOffered)
            {
                if (im.FromAgentName.ToLower() == BotOwner.ToLower())
                {
                    // Friendship is accepted only from the owner, matched by name. The new calling
                    // card is filed in the calling card folder.
                    LLUUID callingCard = this.Inventory.FindFolderForType(AssetType.CallingCard);
                    
                    AcceptFriendshipPacket request = new AcceptFriendshipPacket();
                    request.AgentData.AgentID = this.Self.AgentID;
                    request.AgentData.SessionID = this.Self.SessionID;
                    request.FolderData = new AcceptFriendshipPacket.FolderDataBlock[1];
                    request.FolderData[0] = new AcceptFriendshipPacket.FolderDataBlock();
                    request.FolderData[0].FolderID = callingCard;
                    request.TransactionBlock.TransactionID = im.IMSessionID;

                    Network.SendPacket(request);
                }
                else
                {
                    DeclineFriendshipPacket decline = new DeclineFriendshipPacket();
                    decline.AgentData.AgentID = this.Self.AgentID;
                    decline.AgentData.SessionID = this.Self.SessionID;
                    decline.TransactionBlock.TransactionID = im.IMSessionID;

                    Network.SendPacket(decline);
                }
            }
            // Teleport Lures
            if (im.Dialog == InstantMessageDialog.RequestTeleport)
            {                
                // Teleport lures are followed only when the sender's name matches BotOwner. All
                // other lures are refused.
                if (im.FromAgentName.ToLower() == BotOwner.ToLower())
                {
                    Self.TeleportLureRespond(im.FromAgentID, true);
                }
                else
                {
                    Self.TeleportLureRespond(im.FromAgentID, false);
                }
            }

            // Clone requests: the avatar asked to be cloned answers by instant message
            if (im.Dialog == InstantMessageDialog.MessageFromAgent)
            {
                // Only IMs from the avatar asked in the pending clone request are read as answers.
                if (clonesender == im.FromAgentID)
                {
                    // Accepted answers, after lowering and trimming, are "i accept clone" or "iac"
                    // (and "i decline clone" or "idc" for refusal). Any other text leaves the
                    // request pending.
                    if (im.Message.ToLower().Trim() == "I Accept Clone".ToLower() || im.Message.ToLower().Trim()=="iac")
                    {
                        Self.InstantMessage(clonerecipient, im.FromAgentName + " accepted the clone request");
                        // Copies the sender's appearance onto the bot. Both keys are then cleared
                        // so later IMs from that avatar are no longer read as answers.
                        Appearance.SetAppearanceParams(clonesender);
                        clonesender = LLUUID.Zero;
                        clonerecipient = LLUUID.Zero;
                    }
                    else
                        if (im.Message.ToLower().Trim() == "I Decline Clone".ToLower() || im.Message.ToLower().Trim() == "idc")
                        {
                            Self.InstantMessage(clonerecipient, im.FromAgentName + " declined the clone request");                            
                            clonesender = LLUUID.Zero;
                            clonerecipient = LLUUID.Zero;
                        }
                }
            }

            // Commands come from object IMs whose sender key is the resolved BotOwnerKey, and from
            // agent or session IMs whose sender name matches BotOwner. The Zero check keeps object
            // messages out until the owner key is known.
            if ((im.Dialog == InstantMessageDialog.MessageFromObject && im.FromAgentID == BotOwnerKey && BotOwnerKey != LLUUID.Zero) || ((im.Dialog == InstantMessageDialog.MessageFromAgent || im.Dialog == InstantMessageDialog.SessionSend) && im.FromAgentName.ToLower() == BotOwner.ToLower()))
            {
                onIMReceivedMessage(CommunicationType.SLInstantMessage, im.FromAgentName, im.Message, im.FromAgentID, im.IMSessionID, null);
            }
        }

        private void InventoryManagement_OnFolderDownloadReceived(Object folder)
        {
            OnBotEvent(SLBOTEventType.INVENTORYFOLDERDOWNLOADED, folder);
        }

        private void Networking_OnNetworkEvent(NetworkEventType what, string data)
        {
            switch (what)
            {
                case NetworkEventType.LOGMSG:
                    BotEvent(SLBOTEventType.LOGMSG, data);
                    break;
                case NetworkEventType.OFFLINE:
                    // Going offline drops the MSN bridge. MSN listeners then fail their session
                    // check and are pruned on the next chat line or dialog.
                    if (MSNConnection != null)
                    {
                        MSNConnection.Dispose();
                        MSNConnection = null;
                    }
                    BotEvent(SLBOTEventType.OFFLINE, data);
                    break;
                case NetworkEventType.ONLINE:
                    BotEvent(SLBOTEventType.ONLINE, data);
                    break;
            }
        }

        /// <summary>
        /// Stores the service bot id and the on/off switch that Self_OnChat reads. The change
        /// applies from the next chat line.
        /// </summary>
        public void setPandoraChat(bool on, string botid)
        {
            pandorabotid = botid;
            pandoraenabled = on;
        }

        /// <summary>
        /// Opens the MSN bridge with the account, under the bot's name: MSN messages run commands
        /// and the replies go back over MSN.
        /// </summary>
        public void ConnectMSN(string email, string password)
        {
            MSNConnection = new msnconnect(email, password, Self.FirstName + " " + Self.LastName);
            // The MSN session id is kept in the CommunicationInfo so CommandReply can answer in
            // the same conversation. MSN messages carry no grid keys, so the user and session keys
            // are Zero.
            MSNConnection.OnMessage += new MSNMessageEventHandler(delegate(string session, string message, string sender)
            {
                onIMReceivedMessage(CommunicationType.MSN, sender, message, LLUUID.Zero, LLUUID.Zero, session);
            });
        }

        public void TurnOffBot()
        {
            Network.Logout();
        }

        public void NewWearableKeys(LLUUID[] Wearings)
        {
            OnBotEvent(SLBOTEventType.NEWWEARABLEKEYS, Wearings);
        }

        /// <summary>
        /// Starts an asynchronous people search. The action, parameters and requester channel are
        /// stored with a query id, and DirPeopleReplyHandler carries them out when the result
        /// arrives.
        /// </summary>
        public void FindPeople(string name, PeopleFindAction action, CommunicationInfo comm, string[] parameters)
        {
            findpeoplewaiter f = new findpeoplewaiter();
            f.name = name;
            f.comminf = comm;
            f.action = action;
            f.parameters = parameters;
            // Each call gets its own query id, so consecutive searches for the same name are
            // answered separately.
            LLUUID query = new LLUUID(SearchID++);
            f.key = query;
            // The waiter is queued before the packet is sent, so a fast reply finds it.
            lock (FindPeopleRequestsWaiting)
            {
                FindPeopleRequestsWaiting.Add(f);
            }
            DirFindQueryPacket find = new DirFindQueryPacket();
            find.AgentData.AgentID = Self.AgentID;
            find.AgentData.SessionID = Self.SessionID;
            find.QueryData.QueryFlags = 1;
            find.QueryData.QueryText = Helpers.StringToField(name); // search name
            find.QueryData.QueryID = query;
            find.QueryData.QueryStart = 0;
            Network.SendPacket(find);
        }

        public void FindGroupNameInvite(string Name, string Firstname, string Lastname)
        {
            // Carries the invitee's first and last name for the people search that follows the
            // group search.
            FindGroupNameAction(Name, GroupFindAction.Invite, new string[2] { Firstname, Lastname });
        }
        public void FindGroupNameAction(string Name, GroupFindAction action)
        {
            FindGroupNameAction(Name, action, null);
        }
        /// <summary>
        /// Group counterpart of FindPeople. The directory search is started first, and the query id
        /// it returns becomes the waiter key.
        /// </summary>
        public void FindGroupNameAction(string Name, GroupFindAction action, string[] parameters)
        {
            findgroupwaiter f = new findgroupwaiter();
            f.name = Name;
            f.action = action;
            f.parameters = parameters;
            f.key = Directory.StartGroupSearch(DirectoryManager.DirFindFlags.Groups, Name, 0); // search name

            lock (FindGroupRequestsWaiting)
            {
                FindGroupRequestsWaiting.Add(f);
            }            
        }

        /// <summary>
        /// Packs the sender, the text and the keys needed to answer into a CommunicationInfo before
        /// dispatch.
        /// </summary>
        void onIMReceivedMessage(CommunicationType commform, string fromname, string message, LLUUID userkey, LLUUID sessionkey, string msnsessionkey)
        {
            CommunicationInfo cinf = new CommunicationInfo(commform);
            cinf.msnsessionkey = msnsessionkey;
            cinf.sessionkey = sessionkey;
            cinf.userkey = userkey;
            cinf.fromname = fromname;
            cinf.message = message;
            onIMReceivedMessage(cinf);
        }

        void onIMReceivedMessage(CommunicationInfo cinf)
        {
            // check if the message contains a command
            string[] args = cinf.message.Split(' ');
            // The text is split on single spaces, so "/say hi there" gives ["/say","hi","there"].
            // The matched command receives the whole array, including the token in args[0].
            lock (Commands)
            {
                foreach (Command c in Commands.Values)
                {
                    // Matching ignores case and needs the leading slash, so "/Follow" runs a
                    // command named "follow". Text whose first word matches no command runs
                    // nothing.
                    if ("/" + c.Name.ToLower() == args[0].ToLower())
                    {
                        c.Execute(cinf, args);
                    }
                }
            }
        }
        /// <summary>
        /// A prim counts as a root when ParentID is 0 or equals its own LocalID. Otherwise its
        /// rotation is combined with its parent's through the overload below.
        /// </summary>
        public LLQuaternion GlobalRotation(Primitive prim)
        {
            if (prim.LocalID == prim.ParentID || prim.ParentID == 0)
            {
                return prim.Rotation;
            }
            else
            {
                // arghl nested linksets ...
                // map parent's local rotation relative to the grids global rotation
                return GlobalRotation(prim.ParentID, prim.Rotation, prim.RegionHandle);
            }
        }

        /// <summary>
        /// Same root test for an avatar. The parent is looked up in the avatar's current simulator.
        /// </summary>
        public LLQuaternion GlobalRotation(Avatar av)
        {
            if (av.ParentID == 0 || av.ParentID == av.LocalID)
            { // this is the root object of this linkset
                return av.Rotation;
            }
            else
            {
                // arghl nested linksets ...
                // map parent's local rotation relative to the grids gloabal rotation
                return GlobalRotation(av.ParentID, av.Rotation, av.CurrentSim.Handle);
            }
        }

        // map parent's local rotation (localRotation) relative to the grids global rotation

        public LLQuaternion GlobalRotation(uint parentID, LLQuaternion localRotation, ulong regionhandle)
        {
            // Looks up parentID only in the SimPrims table of the simulator whose handle equals
            // regionhandle, and multiplies the parent rotation by localRotation. Only one parent
            // level is applied. If the parent is missing, localRotation is returned.
            LLQuaternion parentRotation = LLQuaternion.Identity;

            lock (SimPrims)
            {
                foreach (Simulator sim in this.SimPrims.Keys)
                {
                    if (sim.Handle == regionhandle)
                    {
                        if (SimPrims[sim].ContainsKey(parentID))
                        {
                            parentRotation = SimPrims[sim][parentID].Rotation * localRotation;
                        }
                        break;
                    }
                }
            }

            // Identity doubles as the not-found marker, so a product that comes out exactly
            // Identity is also replaced by localRotation.
            if (parentRotation == LLQuaternion.Identity)
            {
                parentRotation = localRotation;
            }

            return parentRotation;
        }

        public LLVector3 GlobalPosition(Primitive prim)
        {
            if (prim.LocalID == prim.ParentID || prim.ParentID == 0)
            { // this is the root object of this linkset
                return prim.Position;
            }
            else
            {
                // arghl nested linksets ...
                // map parent's local position relative to the grids global coordinates
                return GlobalPosition(prim.ParentID, prim.Position, prim.RegionHandle);
            }
        }

        /// <summary>
        /// Same root test for an avatar. The parent is looked up in the avatar's current simulator.
        /// </summary>
        public LLVector3 GlobalPosition(Avatar av)
        {
            if (av.ParentID == 0 || av.ParentID == av.LocalID)
            { // this is the root object of this linkset
                return av.Position;
            }
            else
            {
                // arghl nested linksets ...
                // map parent's local position relative to the grids global coordinates
                return GlobalPosition(av.ParentID, av.Position, av.CurrentSim.Handle);
            }
        }

        // map parent's local position (localPosition) relative to the grids global coordinates

        public LLVector3 GlobalPosition(uint parentID, LLVector3 localPosition, ulong regionhandle)
        {
            // Adds the parent's position to the local offset without rotating it. A parent at
            // (128,128,20) with offset (0,0,1) gives (128,128,21). A missing parent, or a sum of
            // exactly Zero, returns localPosition.
            LLVector3 parentPosition = LLVector3.Zero;

            lock (SimPrims)
            {
                foreach (Simulator sim in this.SimPrims.Keys)
                {
                    if (sim.Handle == regionhandle)
                    {
                        if (SimPrims[sim].ContainsKey(parentID))
                        {
                            parentPosition = SimPrims[sim][parentID].Position + localPosition;
                        }
                        break;
                    }
                }
            }

            if (parentPosition == LLVector3.Zero)
            {
                parentPosition = localPosition;
            }

            return parentPosition;
        }

        /// <summary>
        /// Folds an angle in degrees into -360..360 by whole turns. 725 becomes 5 and -400 becomes
        /// -40, while exactly 360 and -360 are kept.
        /// </summary>
        public double makevalidangle(double input)
        {
            while (input > 360)
            {
                input -= 360;
            }
            while (input < -360)
            {
                input += 360;
            }
            return input;
        }
        
        /// <summary>
        /// The heading is stored even when offline, but it is only sent while connected.
        /// </summary>
        public void SetHeadingRotation(double rotation)
        {
            BotRotation = rotation;
            if (Network.Connected)
            {
                UpdateRotation();
            }
        }

        /// <summary>
        /// Subtracts 90 degrees from the stored heading, wraps results above 180 by a full turn,
        /// negates the value and converts degrees to radians for UpdateFromHeading. BotRotation 300
        /// gives angle 210, realangle -150 and a heading of about 2.618. BotRotation 90 gives a
        /// heading of 0.
        /// </summary>
        public void UpdateRotation()
        {
            if (Network.Connected)
            {
                double angle = BotRotation - 90;
                double realangle = 0;
                if (angle > 180)
                {
                    realangle = angle - 180 - 180;
                }
                else if (BotRotation < -180)
                {
                    realangle = angle + 360;
                }
                else
                {
                    realangle = angle;
                }
                Self.Movement.UpdateFromHeading(0.017453292519943295 * (-realangle), true);
            }
        }

        /// <summary>
        /// Returns the local id of the first avatar in AvatarList whose name starts with name, or 0
        /// if none does. name is used as a regular expression against the same-length prefix,
        /// ignoring case, so "bo" matches "Bob Smith". Avatars with no name, or names shorter than
        /// the pattern, are skipped.
        /// </summary>
        private uint AvatarLocalIDFromName(string name)
        {
            uint avid = 0;
            lock (AvatarList)
            {
                foreach (Avatar av in AvatarList.Values)
                {
                    
                    int len = name.Length;
                    if (av.Name == null) { continue; }
                    string avtestname = av.Name;
                    if (avtestname.Length < len)
                    {
                        continue;
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(avtestname.Substring(0, len).ToLower(), name, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        avid = av.LocalID;
                        break;
                    }
                }
            }
            return avid;
        }

        /// <summary>
        /// Creates one instance of each Command subclass in the assembly through its (BotCore)
        /// constructor. A type without that constructor, or one whose constructor throws, is logged
        /// to the console and skipped while the rest go on.
        /// </summary>
        private void ProcessAssemblies(System.Reflection.Assembly assembly)
        {
            // manually add, in hope it wont hurt ;)
            // since we are going to add commands to the lists ... a reference to the instance would do it ...
            Type[] types = assembly.GetTypes();
            for (int i = 0; i < types.Length; i++)
            {
                Type type = types[i];
                try
                {
                    if (type.IsSubclassOf(typeof(Command)))
                    {
                        System.Reflection.ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(BotCore) });
                        addCommand((Command)constructor.Invoke(new object[] { this }));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Keys are lowercased names, and the first command registered under a name wins. A later
        /// duplicate still has Bot set but is not added.
        /// </summary>
        private void addCommand(Command cmd)
        {
            cmd.Bot = this;
            if (!Commands.ContainsKey(cmd.Name.ToLower()))
            {
                Commands.Add(cmd.Name.ToLower(), cmd);
            }
        }

        /// <summary>
        /// Reports whether any known avatar sits on the current-region prim whose ID is avid.
        /// Returns false when that prim is not in SimPrims.
        /// </summary>
        bool IsAvatarSitting(LLUUID avid)
        {
            uint avlocalid = 0;
            lock (SimPrims)
            {
                if (SimPrims.ContainsKey(Network.CurrentSim))
                {
                    foreach (Primitive prim in SimPrims[Network.CurrentSim].Values)
                    {
                        if (avid == prim.ID)
                        {
                            avlocalid = prim.LocalID;
                        }
                    }
                }
            }
            if (avlocalid == 0) { return false; }
            lock (this.AvatarList)
            {
                foreach (Avatar av in this.AvatarList.Values)
                {
                    if (av.SittingOn == avlocalid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search by local id. Returns true only when that avatar is known and sitting on
        /// something.
        /// </summary>
        public bool IsAvatarSitting(uint AvID)
        {
            lock (this.AvatarList)
            {
                foreach (Avatar av in this.AvatarList.Values)
                {
                    if (av.LocalID == AvID)
                    {
                        if (av.SittingOn!=0) return true;
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Direct lookup by local id. A result of 0 means the avatar is unknown or standing.
        /// </summary>
        public uint AvIsSittingOn(uint AvID)
        {
            lock (this.AvatarList)
            {
                if(AvatarList.ContainsKey(AvID)){
                    return AvatarList[AvID].SittingOn;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the key of an avatar seated on the current-region prim whose ID is avid. Returns
        /// Zero when the prim is unknown or nobody sits on it.
        /// </summary>
        LLUUID AvatarSittingOn(LLUUID avid)
        {
            uint avlocalid = 0;
            lock (SimPrims)
            {
                if (SimPrims.ContainsKey(Network.CurrentSim))
                {
                    foreach (Primitive prim in SimPrims[Network.CurrentSim].Values)
                    {
                        if (avid == prim.ID)
                        {
                            avlocalid = prim.LocalID;
                        }
                    }
                }
            }
            if (avlocalid == 0) { return LLUUID.Zero; }
            lock (this.AvatarList)
            {
                foreach (Avatar av in this.AvatarList.Values)
                {
                    if (av.SittingOn == avlocalid)
                    {
                        return av.ID;
                    }
                }
            }
            return LLUUID.Zero;
        }

        /// <summary>
        /// Resolves the avatar by key in AvatarList, then finds its seat prim. Returns null when no
        /// known avatar has that key.
        /// </summary>
        public Primitive GetSitObject(LLUUID avatarKey)
        {
            lock (AvatarList)
            {
                foreach (Avatar av in AvatarList.Values)
                {
                    if (av.ID == avatarKey)
                    {
                        return GetSitObject(av);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The seat lookup covers only the current simulator's prims. A seat in another region, or
        /// one not yet in SimPrims, yields null.
        /// </summary>
        public Primitive GetSitObject(Avatar avatar)
        {
            if (avatar.SittingOn == 0)
            {
                return null;
            }
            lock (SimPrims)
            {
                if (SimPrims.ContainsKey(Network.CurrentSim))
                {
                    if (SimPrims[Network.CurrentSim].ContainsKey(avatar.SittingOn))
                    {
                        return SimPrims[Network.CurrentSim][avatar.SittingOn];
                    }
                }
            }
            
            return null;
        }


        /// <summary>
        /// The key of the prim with this local id in the current region (a seat), or Zero.
        /// </summary>
        public LLUUID SeatKey(uint localID)
        {
            lock (SimPrims)
            {
                if (SimPrims.ContainsKey(Network.CurrentSim) && SimPrims[Network.CurrentSim].ContainsKey(localID))
                {
                    return SimPrims[Network.CurrentSim][localID].ID;
                }
            }
            return LLUUID.Zero;
        }

        /// <summary>
        /// Returns Zero for an unknown avatar and the avatar's own position when it stands. When it
        /// is seated, the seat position is added, so a seat at (100,50,20) and an avatar at (0,0,1)
        /// give (100,50,21).
        /// </summary>
        public LLVector3 GetSitLocation(LLUUID avatarKey)
        {
            // find the avatar
            Avatar GoToAv = null;
            lock (AvatarList)
            {
                // The loop does not stop at a match, so the last avatar in the list with this key
                // is the one used.
                foreach (Avatar av in AvatarList.Values)
                {
                    if (av.ID == avatarKey)
                    {
                        GoToAv = av;
                    }
                }
            }
            if (GoToAv == null) return LLVector3.Zero;
            Primitive GoToSitPrim = GetSitObject(GoToAv);
            if (GoToSitPrim == null)
            {
                return GoToAv.Position;
            }
            return GoToAv.Position + GoToSitPrim.Position;
            
        }

        /// <summary>
        /// Answers a request over the channel stored in its CommunicationInfo.
        /// </summary>
        public void CommandReply(CommunicationInfo slcl, string message)
        {
            CommandReply(slcl.CommType, message, slcl.userkey, slcl.sessionkey, slcl.msnsessionkey);
        }

        /// <summary>
        /// MSN replies need a live bridge, and IM replies need a connected current simulator;
        /// without them the message is dropped. UserInterface replies go out as LOGMSG events, and
        /// other communication types are ignored.
        /// </summary>
        void CommandReply(CommunicationType comm, string message, LLUUID userkey, LLUUID sessionkey, string msnsessionkey)
        {
            if (comm == CommunicationType.MSN)
            {
                if (MSNConnection != null)
                {
                    MSNConnection.SendMessage(msnsessionkey, message);
                }
            }
            else if (comm == CommunicationType.SLInstantMessage)
            {
                if (Network.CurrentSim.Connected)
                {
                    Self.InstantMessage(userkey, message, sessionkey);
                }
            }
            else if (comm == CommunicationType.UserInterface)
            {
                BotEvent(SLBOTEventType.LOGMSG, message);
            }
        }

        /// <summary>
        /// sittarget is cleared before standing so the timer's force-resit does not sit the bot
        /// straight back down.
        /// </summary>
        public void AvUnSit()
        {
            sittarget = LLUUID.Zero;
            Self.Stand();
        }

        /// <summary>
        /// The target is remembered for the timer's re-sit check. RequestSit names the target and
        /// offset before Sit performs the sit.
        /// </summary>
        public void AvSit(LLUUID target, LLVector3 offset)
        {
            sittarget = target;
            Self.RequestSit(target, offset);
            Self.Sit();
        }
        
        /// <summary>
        /// Matches the exact name, ignoring case and outer spaces, and copies that avatar's
        /// position at this moment for the timer to move toward. Returns false, leaving botfollow
        /// unchanged, when no visible avatar has that name.
        /// </summary>
        public bool Follow(string name)
        {
            lock (AvatarList)
            {
                foreach (Avatar av in AvatarList.Values)
                {
                    if (av.Name.ToLower().Trim() == name.ToLower().Trim())
                    {
                        botfollow.key = av.ID;
                        botfollow.pos = av.Position;
                        botfollow.localkey = av.LocalID;
                        botfollow.enabled = true;
                        botfollow.available = true;
                        botfollow.sitting = IsAvatarSitting(av.LocalID);
                        return true;
                    }
                }
            }
            return false;
        }

        public void Teleport(string p_sim, LLVector3 p_loc)
        {
            Self.Teleport(p_sim, p_loc);
        }

        /// <summary>
        /// Channels 0 and above use normal chat. For a negative channel, the text is sent as a
        /// script dialog reply on that channel, with the message as the button label.
        /// </summary>
        public void LocalChat(int channel, string msg, ChatType chattype)
        {
            if (channel >= 0)
            {
                Self.Chat(msg, channel, chattype);
            }
            else
            {
                ScriptDialogReplyPacket reply;
                reply = new ScriptDialogReplyPacket();
                reply.AgentData.AgentID = Self.AgentID;
                reply.AgentData.SessionID = Self.SessionID;
                reply.Data.ButtonIndex = 1;
                reply.Data.ButtonLabel = Helpers.StringToField(msg);
                reply.Data.ChatChannel = channel;
                reply.Data.ObjectID = LLUUID.Zero;
                // ObjectID is taken from the first prim enumerated in the current region's table.
                foreach (Primitive p in SimPrims[Network.CurrentSim].Values)
                {
                    reply.Data.ObjectID = p.ID;
                    break;
                }
                Network.SendPacket(reply);
            }
        }

        #region Static Helpers

        public static string combineCmdArg(string[] cmdLine)
        {
            return combineString(cmdLine, 1);
        }

        /// <summary>
        /// Joins parts from index start with single spaces and trims the result.
        /// ["/say","hello","world"] from 1 gives "hello world", and a start at or past the end
        /// gives an empty string.
        /// </summary>
        public static string combineString(string[] parts, int start)
        {
            string msg = "";
            for (int i = start; i < parts.Length; i++)
            {
                msg += " " + parts[i];
            }
            return msg.Trim();
        }

        #endregion Static Helpers

        /// <summary>
        /// Completes FindPeople requests. For each waiter with this reply's query id, it picks the
        /// matching name and runs the stored action, or reports that the name was not found.
        /// </summary>
        private void DirPeopleReplyHandler(Packet packet, Simulator simulator)
        {
            DirPeopleReplyPacket reply = (DirPeopleReplyPacket)packet;

            lock (FindPeopleRequestsWaiting)
            {
                foreach (findpeoplewaiter w in FindPeopleRequestsWaiting)
                {
                    if (reply.QueryData.QueryID == w.key)
                    {
                        DirPeopleReplyPacket.QueryRepliesBlock found = null;
                        // Names are compared as "First Last", ignoring case and outer spaces. When
                        // several rows match, the last one wins.
                        foreach (DirPeopleReplyPacket.QueryRepliesBlock r in reply.QueryReplies)
                        {
                            if ((Helpers.FieldToUTF8String(r.FirstName) + " " + Helpers.FieldToUTF8String(r.LastName)).ToLower().Trim() == w.name.ToLower().Trim())
                            {
                                found = r;
                            }
                        }
                        if (found != null)
                        {
                            string foundName = Helpers.FieldToUTF8String(found.FirstName) + " " + Helpers.FieldToUTF8String(found.LastName);
                            switch (w.action)
                            {
                                case PeopleFindAction.BotOwner:
                                    BotOwnerKey = found.AgentID;
                                    break;
                                case PeopleFindAction.Clone:
                                    // "force" in parameters[0] skips consent and copies the
                                    // appearance at once. Otherwise the avatar is asked by IM, and
                                    // Self_OnInstantMessage completes or cancels the clone when it
                                    // answers.
                                    if(w.parameters[0] == "force"){
                                        Appearance.SetAppearanceParams(found.AgentID); // found.AgentID
                                    }else{
                                        this.clonesender = found.AgentID; // found.AgentID
                                        this.clonerecipient = w.comminf.userkey; // w.comminf.userkey
                                        Self.InstantMessage(this.clonesender, "Hello " + foundName + ", The owner of " + Self.FirstName+ " " + Self.LastName + " wants me to clone you, if you allow this please reply me with:\nI Accept Clone or iac\n\nif you disallow me to clone you, reply:\nI Decline Clone or idc\nNOTE: Cloning is only temporary it wont save your avatar and wont work on prim attachments.");
                                    }
                                    break;
                                case PeopleFindAction.GroupInvite:
                                    List<LLUUID> roles = new List<LLUUID>();
                                    roles.Add(LLUUID.Zero);
                                    // parameters[0] holds the group id as text, set by the Invite
                                    // branch of Directory_OnDirGroupsReply. The role list holds
                                    // only the Zero role id.
                                    Groups.Invite((LLUUID)w.parameters[0], roles, found.AgentID);
                                    break;
                                case PeopleFindAction.InviteFriend:
                                    // The friendship offer goes out as an IM with a fresh random
                                    // session id and the current region's id.
                                    Self.InstantMessage("", found.AgentID, "", LLUUID.Random(), InstantMessageDialog.FriendshipOffered, InstantMessageOnline.Online, Self.SimPosition, Network.CurrentSim.ID, new byte[0]);
                                    CommandReply(w.comminf, "Inviting " + foundName + " as friend.");
                                    break;
                                case PeopleFindAction.Name2Key:
                                    CommandReply(w.comminf, "The key for " + foundName + " = " + found.AgentID.ToString());
                                    break;
                                case PeopleFindAction.Pay:
                                    // parameters[0] is the amount as text. Convert.ToInt32 parses
                                    // it, and non-numeric text raises a FormatException inside
                                    // this handler.
                                    Self.GiveMoney(found.AgentID, Convert.ToInt32(w.parameters[0]), "", MoneyTransactionType.Gift, TransactionFlags.None);
                                    break;
                                case PeopleFindAction.RepeatAnims:
                                    Animations.StartRepeating(found.AgentID);
                                    CommandReply(w.comminf, "Starting to repeat animations of " + foundName);
                                    break;
                                case PeopleFindAction.Search:
                                    break;
                                case PeopleFindAction.Teleport:
                                    // A lure to the bot's own location, with one target block
                                    // holding the found agent.
                                    StartLurePacket p = new StartLurePacket();
                                    p.AgentData.AgentID = Self.AgentID;
                                    p.AgentData.SessionID = Self.SessionID;
                                    p.Info.LureType = 0;
                                    p.Info.Message = Helpers.StringToField("I would like to offer you a teleport to my location.");
                                    p.TargetData = new StartLurePacket.TargetDataBlock[1];
                                    p.TargetData[0] = new StartLurePacket.TargetDataBlock();
                                    p.TargetData[0].TargetID = found.AgentID;
                                    Network.SendPacket(p);
                                    CommandReply(w.comminf, "Sending a teleport offer to " + foundName);
                                    break;
                            }
                        }
                        else
                        {
                            switch (w.action)
                            {
                                case PeopleFindAction.BotOwner:
                                    // parameters may be null here. "nomsg" suppresses the
                                    // not-found dialog box.
                                    if (w.parameters != null)
                                    {
                                        if (w.parameters[0] == "nomsg")
                                        {
                                            break;
                                        }
                                    }
                                    BotEvent(SLBOTEventType.DIALOGBOX, "[" + Self.FirstName + " " + Self.LastName + "]Master " + w.name + " not found.");
                                    break;
                                case PeopleFindAction.Name2Key:
                                    CommandReply(w.comminf, "The key for " + w.name + " couldnt be found. Please check if you typed the username well.");
                                    break;
                                case PeopleFindAction.Pay:
                                    BotEvent(SLBOTEventType.DIALOGBOX, "No " + w.name + " found.");
                                    break;
                                // Search, and any action without its own case, replies "Couldnt
                                // find" on the requester's channel.
                                case PeopleFindAction.Search:
                                default:
                                    CommandReply(w.comminf, "Couldnt find " + w.name + ".");
                                    break;
                            }
                        }
                    }
                }

                // Answered waiters are removed after the matching pass, so a repeated reply for
                // the same query id finds nothing to do.
                int i = 0;
                while (i < FindPeopleRequestsWaiting.Count)
                {
                    if (reply.QueryData.QueryID == FindPeopleRequestsWaiting[i].key)
                    {
                        FindPeopleRequestsWaiting.RemoveAt(i);
                        i = 0;
                    }
                    i++;
                }
            }
        }

        private void avClient_OnPointAt(LLUUID agentID, LLUUID sourceID, LLVector3d targetPos, PointAtType pointType, float duration, LLUUID id)
        {
            // Only select pointing is recorded. The list keeps the latest entry per agent,
            // replacing earlier ones, and it feeds the owner's "sit here" and "click here"
            // commands.
            if (pointType == PointAtType.Select || pointType == PointAtType.Select)
            {
                lock (AgentsPointingAt)
                {
                    for (int i = 0; i < AgentsPointingAt.Count; i++)
                    {
                        if (AgentsPointingAt[i].Avatar == agentID)
                        {
                            AgentsPointingAt.RemoveAt(i);
                            i = 0;
                        }
                    }
                    AgentPointsAt APA = new AgentPointsAt();
                    APA.Avatar = agentID;
                    APA.Object = sourceID;
                    APA.objPos = targetPos;
                    AgentsPointingAt.Add(APA);
                }
            }
        }

        /// <summary>
        /// Copies an object's script dialog to every active dialog listener. Each copy gets a
        /// numeric reply ID that the user gives back with /dialogreply.
        /// </summary>
        private void Self_OnScriptDialog(string message, string objectname, LLUUID imageid, LLUUID objectid, string firstname, string lastname, int chatchannel, List<string> buttons)
        {
            foreach (SLDialogListener l in SLDialogListeners.ToArray())
            {
                // A listener on an MSN bridge or session that is gone is deactivated and removed
                // before anything is sent.
                if (l.CommForm == CommunicationType.MSN)
                {
                    if (MSNConnection == null || !MSNConnection.CheckSBSession(l.msnsessionkey))
                    {
                        l.active = false;
                        SLDialogListeners.Remove(l);
                    }
                }
                if (l.active)
                {
                    // Buttons first become "[Yes] [No] ", then the trailing space is cut to give
                    // "[Yes] [No]".
                    string bttns = "";
                    foreach (string s in buttons)
                    {
                        bttns = bttns + "[" + s + "] ";
                    }

                    if (bttns.Length > 1)
                    {
                        bttns = bttns.Remove(bttns.Length - 1);
                    }

                    // Picks the smallest non-negative ID not used in DialogReplyDataList. With 0,
                    // 1 and 3 taken, it chooses 2.
                    bool UseThisID = false;
                    int Rid = -1;
                    while (!UseThisID)
                    {
                        Rid++;
                        bool Used = false;
                        foreach (DialogReplyData cd in DialogReplyDataList)
                        {
                            if (cd.ID == Rid) Used = true;
                        }
                        if (Used == false)
                        {
                            UseThisID = true;
                        }
                    }

                    // One entry is added per active listener, so two listeners get two different
                    // reply IDs for the same dialog.
                    DialogReplyDataList.Add(new DialogReplyData(objectid, buttons, chatchannel, Rid));

                    CommandReply(l.CommForm, "[dialog message] from " + objectname + " owned by " + firstname + " " + lastname + "\n channel: " + chatchannel + "\nreply ID: " + Rid + "\nmessage: " + message + "\noptoins: " + bttns + "\nto reply on this use /dialogreply " + Rid + " optionname", l.userkey, l.sessionkey, l.msnsessionkey);
                }
            }
        }

        /// <summary>
        /// Sends the vertical view angle unchanged, with GenCounter fixed at 1.
        /// </summary>
        public void setFOV(float val)
        {
            AgentFOVPacket fv = new AgentFOVPacket();
            fv.AgentData.AgentID = Self.AgentID;
            fv.AgentData.SessionID = Self.SessionID;
            fv.FOVBlock.GenCounter = 1;
            fv.FOVBlock.VerticalAngle = val;
            Network.SendPacket(fv);
        }

        /// <summary>
        /// Raises OnBotEvent only when a handler is attached; with none, the event is dropped.
        /// </summary>
        public void BotEvent(SLBOTEventType what, string data)
        {
            if (OnBotEvent != null)
            {
                OnBotEvent(what, data);
            }
        }
        
        /// <summary>
        /// Reports each chat line to subscribers, runs the owner's plain-chat commands, copies the
        /// line to chat listeners and, when enabled, answers nearby avatars through the chat web
        /// service.
        /// </summary>
        private void Self_OnChat(string message, ChatAudibleLevel audible, ChatType type, ChatSourceType sourceType, string fromName, LLUUID id, LLUUID ownerid, LLVector3 position)
        {
            // Typing notices and empty lines are dropped before any event, command or listener
            // sees them.
            if (type == ChatType.StartTyping || type == ChatType.StopTyping || message == "")
            {
                return;
            }

            // execute client side supported common commands
            // and report the rest upwards

            
            string chattype = LanguageStrings.ChatSay;
            switch (type)
            {
                case ChatType.Whisper:
                    chattype = LanguageStrings.ChatWhisper;
                    break;
                case ChatType.Normal:
                    chattype = LanguageStrings.ChatSay;
                    break;
                case ChatType.Shout:
                    chattype = LanguageStrings.ChatShout;
                    break;
                case ChatType.Debug:
                    chattype = LanguageStrings.ChatDebugText;
                    break;
            }
            string srctype = LanguageStrings.ChatSourceUnknown;
            switch (sourceType)
            {
                case ChatSourceType.Agent:
                    srctype = LanguageStrings.ChatSourceAgent;
                    break;
                case ChatSourceType.Object:
                    srctype = LanguageStrings.ChatSourceObject;
                    break;
                case ChatSourceType.System:
                    srctype = LanguageStrings.ChatSourceSystem;
                    break;
                default:
                    srctype = LanguageStrings.ChatSourceUnknown;
                    break;
            }
            // Subscribers receive a three-element array: the tagged sender name, the localized
            // chat type and the message.
            OnBotEvent(SLBOTEventType.IMRECVCHAT, new string[] { "(" + srctype + ") " + fromName, chattype, message });

            // Owner commands are plain chat in the exact form "<verb> <bot first name>", ignoring
            // case. For a bot named Bob, that means "follow me bob" or "bob fly". Chat from the
            // bot itself is never treated as a command.
            if (id != Self.AgentID)
            {
                
                if (fromName.ToLower() == BotOwner.ToLower())
                {
                    
                    if (message.ToLower() == "come here " + Self.FirstName.ToLower())
                    {
                        // Teleports within the current region to the position the owner chatted
                        // from.
                        Teleport(Network.CurrentSim.Name, position);
                    }
                    if (message.ToLower() == "follow me " + Self.FirstName.ToLower())
                    {
                        Follow(fromName);
                    }
                    if (message.ToLower() == "look at me " + Self.FirstName.ToLower())
                    {
                        // Looks at the owner in mouselook style, using a new random effect id.
                        Self.LookAtEffect(Self.AgentID, id, LLVector3d.Zero, LookAtType.Mouselook, LLUUID.Random());
                    }
                    if (message.ToLower() == "shoot me " + Self.FirstName.ToLower())
                    {
                        Self.Movement.Shoot(position);
                    }
                    if (message.ToLower() == "stop following me " + Self.FirstName.ToLower())
                    {
                        botfollow.enabled = false;
                        botfollow.available = false;
                    }
                    // Sits on the object from the owner's latest select-pointing entry. The return
                    // also skips the chat listeners and the chat service for this line.
                    if (message.ToLower() == "sit here " + Self.FirstName.ToLower())
                    {
                        // look for click prims
                        lock (AgentsPointingAt)
                        {
                            foreach (AgentPointsAt APA in AgentsPointingAt)
                            {
                                if (APA.Avatar == id)
                                {
                                    AvSit(APA.Object, LLVector3.Zero);
                                    return;
                                }
                            }
                        }
                    }
                    if (message.ToLower() == "click here " + Self.FirstName.ToLower())
                    {
                        // look for click prims
                        lock (AgentsPointingAt)
                        {
                            foreach (AgentPointsAt APA in AgentsPointingAt)
                            {
                                if (APA.Avatar == id)
                                {
                                    // Touch needs a local id, so the pointed-at key is looked up
                                    // in the current region's prims.
                                    lock (SimPrims)
                                    {
                                        if (SimPrims.ContainsKey(Network.CurrentSim))
                                        {
                                            foreach (Primitive prim in SimPrims[Network.CurrentSim].Values)
                                            {
                                                if (prim.ID == APA.Object)
                                                {
                                                    Self.Touch(prim.LocalID);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (message.ToLower() == Self.FirstName.ToLower() + " fly")
                    {
                        Self.Movement.Fly = true;
                    }
                    if (message.ToLower() == Self.FirstName.ToLower() + " land")
                    {
                        Self.Movement.Fly = false;
                    }
                    if (message.ToLower() == "fixlook " + Self.FirstName.ToLower())
                    {
                        Appearance.UpdateAppearance();
                    }
                    if (message.ToLower() == "standup " + Self.FirstName.ToLower() || message.ToLower() == "stand up " + Self.FirstName.ToLower())
                    {
                        AvUnSit();
                    }
                }
            }
                
            // end of no command commands, process reducted commands

            foreach (SLChatListener l in SLChatListeners.ToArray())
            {
                // Uses the same pruning as for dialogs: a listener on a dead MSN session is
                // deactivated and removed.
                if (l.CommForm == CommunicationType.MSN)
                {
                    if (MSNConnection == null || !MSNConnection.CheckSBSession(l.msnsessionkey))
                    {
                        l.active = false;
                        SLChatListeners.Remove(l);
                    }
                }
                if (l.active)
                {
                    string modtype = LanguageStrings.ChatSay;
                    switch (type)
                    {
                        case ChatType.Whisper:
                            modtype = LanguageStrings.ChatWhisper;
                            break;
                        case ChatType.Normal:
                            modtype = LanguageStrings.ChatSay;
                            break;
                        case ChatType.Shout:
                            modtype = LanguageStrings.ChatShout;
                            break;
                        case ChatType.Debug:
                            modtype = LanguageStrings.ChatDebugText;
                            break;
                    }
                    // A compact source tag: A for agent, O for object, S for system and U for
                    // anything else.
                    string modfromtype = "U";
                    switch (sourceType)
                    {
                        case ChatSourceType.Agent:
                            modfromtype = "A";
                            break;
                        case ChatSourceType.Object:
                            modfromtype = "O";
                            break;
                        case ChatSourceType.System:
                            modfromtype = "S";
                            break;
                        default:
                            modfromtype = "U";
                            break;
                    }
                    CommandReply(l.CommForm, "(" + modfromtype + ") " + fromName + " " + modtype + ": " + message, l.userkey, l.sessionkey, l.msnsessionkey);
                }
            }
            // Chat from other avatars within 5 m of the bot's location (seat offset included) is
            // sent to the chat service, and the reply is spoken on channel 0.
            if (pandoraenabled)
            {
                if (sourceType == ChatSourceType.Agent)
                if (id != Self.AgentID)
                {
                    if (LLVector3.Dist(GetSitLocation(Self.AgentID), position) < 5f)
                    {
                        Self.Chat("", 0, ChatType.StartTyping);
                        // The message is URL-escaped before it goes into the query string. The
                        // request blocks this event handler until the response has been read.
                        message = Uri.EscapeDataString(message);
                        WebRequest wrGETURL;
                        wrGETURL = WebRequest.Create(PANDORA_URL + "?botid=" + pandorabotid + "&custid=" + id + "&input=" + message);


                        wrGETURL.Credentials = CredentialCache.DefaultCredentials;
                        HttpWebResponse resp = (HttpWebResponse)wrGETURL.GetResponse();
                        Stream objStream = resp.GetResponseStream();
                        StreamReader objReader = new StreamReader(objStream);
                        string xmlfromurl = "";
                        while (!objReader.EndOfStream)
                        {
                            xmlfromurl = xmlfromurl + objReader.ReadLine() + "\n";
                        }
                        resp.Close();
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xmlfromurl);
                        XmlElement root = xmlDoc.DocumentElement;
                        // Only the first "that" element is spoken. Without one nothing is said,
                        // but typing still stops.
                        XmlNodeList thatNodes = root.GetElementsByTagName("that");
                        if (thatNodes.Count > 0)
                            Self.Chat(thatNodes[0].InnerText, 0, ChatType.Normal);
                        Self.Chat("", 0, ChatType.StopTyping);
                    }
                }
            }// end of pandoraenabled
        }

        /// <summary>
        /// Reports the balance from an explicit balance reply through the same MONEYUPDATE event
        /// used for balance updates.
        /// </summary>
        void Self_OnMoneyBalanceReplyReceived(LLUUID transactionID, bool success, int balance, int metersCredited, int metersCommitted, string description)
        {
            BotEvent(SLBOTEventType.MONEYUPDATE, balance.ToString());
        }

        void Avatars_OnAvatarNames(Dictionary<LLUUID, string> names)
        {
        }
    }
}
