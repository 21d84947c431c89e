/*
 * Shows the bot's friends, a group list and its mute list one at a time in a toolstrip container,
 * and its buttons swap which list is visible. The constructor subscribes to network and friend
 * events. Each of those handlers posts its work to the UI thread with BeginInvoke and ignores any
 * exception BeginInvoke throws. CallOnLogin fills the friend list and asks for missing names and
 * for the mute list. A MuteListUpdate then starts a file transfer; its packets are matched by
 * XferID, parsed into MuteList and confirmed. Activating a friend or pressing Send IM opens or
 * reuses a single-friend IM session.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using RenriVex.Forms.SLBot;
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex.Tabs.Communication
{
    public class CommunicationFriends : UserControl
    {
        IContainer components = null;
        /// <summary>
        /// Each row carries its FriendInfo in Tag, and the event handlers find a friend's row by
        /// comparing that UUID.
        /// </summary>
        ListView Friendlist = new ListView();
        ListView GroupList = new ListView();
        ListView MuteList = new ListView();
        ToolStripContainer toolStripContainer1;
        ToolStrip toolStrip1 = new ToolStrip();
        /// <summary>
        /// Holds the Send IM button; SetListView docks it in the right panel only while the friend
        /// list is shown.
        /// </summary>
        ToolStrip toolStrip2 = new ToolStrip();
        ToolStripButton btnFriends;
        ToolStripButton btnGroups;
        ToolStripButton btnMuteList;
        ToolStripSeparator toolStripSeparator1;
        ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// The list now in the content panel. It stays null until the constructor's SetListView
        /// call, which is why that first call passes its change check.
        /// </summary>
        private ListView CurrentListView = null;
        private CommunicationTab CommTab = null;
        /// <summary>
        /// Image 0 is the offline icon and image 1 the online icon, as keyed in
        /// InitializeComponent; rows switch between them through ImageIndex.
        /// </summary>
        ImageList StatusImages;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationFriends));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnFriends = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnGroups = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMuteList = new System.Windows.Forms.ToolStripButton();
            this.StatusImages = new System.Windows.Forms.ImageList(this.components);
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(307, 354);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(307, 379);
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFriends,
            this.toolStripSeparator1,
            this.btnGroups,
            this.toolStripSeparator2,
            this.btnMuteList});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(307, 25);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 0;
            // 
            // btnFriends
            // 
            this.btnFriends.BackColor = System.Drawing.SystemColors.Control;
            this.btnFriends.Name = "btnFriends";
            this.btnFriends.Size = new System.Drawing.Size(60, 22);
            this.btnFriends.Text = "Friend List";
            this.btnFriends.Click += new System.EventHandler(this.btnFriendList_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnGroups
            // 
            this.btnGroups.Name = "btnGroups";
            this.btnGroups.Size = new System.Drawing.Size(45, 22);
            this.btnGroups.Text = "Groups";
            this.btnGroups.Click += new System.EventHandler(delegate(object o, EventArgs e) { this.SetListView(GroupList); });
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnMuteList
            // 
            this.btnMuteList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnMuteList.Image = ((System.Drawing.Image)(resources.GetObject("btnMuteList.Image")));
            this.btnMuteList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMuteList.Name = "btnMuteList";
            this.btnMuteList.Size = new System.Drawing.Size(54, 22);
            this.btnMuteList.Text = "Mute List";
            this.btnMuteList.Click += new System.EventHandler(this.btnMuteList_Click);
            // 
            // StatusImages
            // 
            this.StatusImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StatusImages.ImageStream")));
            this.StatusImages.TransparentColor = System.Drawing.Color.Transparent;
            this.StatusImages.Images.SetKeyName(0, "Offline.ico");
            this.StatusImages.Images.SetKeyName(1, "Online.ico");
            this.StatusImages.Images.SetKeyName(2, "ShowMap.ico");
            // 
            // CommunicationFriends
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "CommunicationFriends";
            this.Size = new System.Drawing.Size(307, 379);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Packets

        public CommunicationFriends(CommunicationTab commTab)
        {
            CommTab = commTab;

            // These handlers are registered before InitializeComponent. Until the control's handle
            // exists, BeginInvoke throws, and each handler's catch drops that event's work.
            CommTab.BotFrm.Bot.Network.RegisterCallback(PacketType.MuteListUpdate, new NetworkManager.PacketCallback(MuteListUpdateHandler));
            CommTab.BotFrm.Bot.Network.RegisterCallback(PacketType.SendXferPacket, new NetworkManager.PacketCallback(SendXferPacketHandler));
            CommTab.BotFrm.Bot.Avatars.OnAvatarNames += new AvatarManager.AvatarNamesCallback(Avatars_OnAvatarNames);
            CommTab.BotFrm.Bot.Friends.OnFriendOnline += new FriendsManager.FriendOnlineEvent(Friends_OnFriendOnline);
            // Marshals the offline event here because Friends_OnFriendOffline touches the list
            // directly and must run on the UI thread.
            CommTab.BotFrm.Bot.Friends.OnFriendOffline += new FriendsManager.FriendOfflineEvent(delegate(FriendInfo e)
            {
                try
                {
                    BeginInvoke(new FriendsManager.FriendOfflineEvent(Friends_OnFriendOffline), e);
                }
                catch
                { }
            });
            CommTab.BotFrm.Bot.Friends.OnFriendshipTerminated += new FriendsManager.FriendshipTerminatedEvent(Friends_OnFriendshipTerminated);

            this.Dock = DockStyle.Fill;
            InitializeComponent();

            ToolStripButton sendIMButton = new ToolStripButton("Send IM");
            sendIMButton.Click += new EventHandler(SendIM);
            toolStrip2.Items.Add(sendIMButton);

            toolStrip2.Dock = DockStyle.Fill;
            toolStrip2.GripStyle = ToolStripGripStyle.Hidden;

            btnFriends.ForeColor = Color.Red;

            Friendlist.View = View.Details;
            Friendlist.Dock = DockStyle.Fill;
            // All three image lists point at StatusImages, so an item's ImageIndex of 0 or 1 shows
            // the offline or online icon.
            Friendlist.StateImageList = StatusImages;
            Friendlist.SmallImageList = StatusImages;
            Friendlist.LargeImageList = StatusImages;
            Friendlist.ItemActivate += new EventHandler(Friendlist_ItemActivate);
            Friendlist.ColumnClick += new ColumnClickEventHandler(delegate(object o, ColumnClickEventArgs e) { });

            // Three columns: the name; one that CallOnLogin fills with "X" for friends who can see
            // the bot online; and one that shows only the map icon in its header.
            ColumnHeader header = new ColumnHeader();
            header.Text = "Name";
            header.Name = "colhName";
            header.Width = 200;
            header.ImageIndex = 1;
            Friendlist.Columns.Add(header);
            
            header = new ColumnHeader();
            header.Text = "";
            header.Name = "colhShowOnline";
            header.Width = 50;
            header.ImageIndex = 1;
            Friendlist.Columns.Add(header);
            
            header = new ColumnHeader();
            header.Text = "";
            header.Name = "colhShowOnMap";
            header.Width = 50;
            header.ImageIndex = 2;
            Friendlist.Columns.Add(header);

            GroupList.Dock = DockStyle.Fill;

            // CurrentListView is still null here, so this call installs the friend list and its
            // Send IM strip.
            SetListView(Friendlist);
        }

        void Friends_OnFriendshipTerminated(LLUUID agentID, string Name)
        {
            try
            {
                BeginInvoke(new FriendsManager.FriendshipTerminatedEvent(RemoveFriend), agentID, Name);
            }
            catch
            { }
            return;
        }

        /// <summary>
        /// Finds the row for agentID, keeping the last match if there are several. It removes the
        /// row only after the loop, because removing while enumerating Items would throw. With no
        /// match, the list is left as it is.
        /// </summary>
        private void RemoveFriend(LLUUID agentID, string Name)
        {
            Friendlist.BeginUpdate();
            ListViewItem item = null;
            lock (Friendlist.Items)
            {
                foreach (ListViewItem listItem in Friendlist.Items)
                {
                    if (listItem.Tag is FriendInfo)
                    {
                        FriendInfo friend = (FriendInfo)listItem.Tag;
                        if (agentID == friend.UUID)
                        {
                            item = listItem;
                        }
                    }
                }
            }
            if (item != null)
            {
                Friendlist.Items.Remove(item);
            }
            Friendlist.EndUpdate();
            Friendlist.Refresh();
        }

        private void SendXferPacketHandler(Packet packet, Simulator sim)
        {
            try
            {
                BeginInvoke(new NetworkManager.PacketCallback(SendXferPacketCallback), packet, sim);
            }
            catch
            { }
        }

        private void SendXferPacketCallback(Packet packet, Simulator sim)
        {
            SendXferPacketPacket xfer = (SendXferPacketPacket)packet;
            // Only packets of the current mute-list transfer are parsed and confirmed, and other
            // transfers' packets are ignored. The confirmation echoes the packet's number together
            // with this transfer's id.
            if (XferID == xfer.XferID.ID)
            {
                ParseMuteList(xfer.DataPacket.Data);

                ConfirmXferPacketPacket confPacket = new ConfirmXferPacketPacket();
                confPacket.XferID.Packet = xfer.XferID.Packet;
                confPacket.XferID.ID = XferID;

                CommTab.BotFrm.Bot.Network.SendPacket(confPacket);
            }
        }

        /// <summary>
        /// The first packet of the file holds its length before the entries, a later packet only
        /// entries, and an empty list no text at all; the entries are the last NUL-separated part.
        /// A packet may end inside an entry: the bytes after its last line wait for the next one.
        /// </summary>
        private void ParseMuteList(byte[] data)
        {
            // The tail held back from the previous packet goes first: with 3 bytes held and 10
            // received, all is 13 bytes long.
            byte[] all = new byte[MuteRest.Length + data.Length];
            MuteRest.CopyTo(all, 0);
            data.CopyTo(all, MuteRest.Length);
            // end counts the bytes up to and including the last newline. If all has no newline,
            // LastIndexOf gives -1, so end is 0 and the whole buffer is held for the next packet.
            // If the last newline of 13 bytes is at index 9, end is 10 and 3 bytes are held.
            int end = Array.LastIndexOf(all, (byte)'\n') + 1;
            MuteRest = new byte[all.Length - end];
            Array.Copy(all, end, MuteRest, 0, MuteRest.Length);
            // Only whole lines are decoded. A newline byte never occurs inside a multi-byte UTF-8
            // sequence, so no character is cut in two.
            string text = System.Text.Encoding.UTF8.GetString(all, 0, end);
            // Empty pieces are dropped so that trailing NULs can't leave an empty last part. If
            // nothing remains, text is empty and no entries are added.
            string[] parts = text.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            text = parts.Length > 0 ? parts[parts.Length - 1] : "";
            text = text.Trim(new char[] { '\0' });
            // Each entry ends in "|0\n", so "1 <id> Some Name|0\n" leaves "1 <id> Some Name".
            string[] muteList = text.Split(new string[] { "|0\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in muteList)
            {
                // Splits on single spaces. The example gives four words: the type, the id and two
                // name words, from which BotCore.combineString builds the name starting at index
                // 2.
                string[] mute = s.Split(' ');
                // Entries with type, id and a name of one word or more are read.
                if (mute.Length >= 3)
                {
                    // If the first word is not an integer, this throws FormatException, which
                    // stops this packet's parse and skips its confirmation in
                    // SendXferPacketCallback.
                    int type = int.Parse(mute[0]);
                    LLUUID id = new LLUUID(mute[1]);
                    string name = BotCore.combineString(mute, 2);
                    // The key is the id string, the text is the name, and -1 shows no image.
                    MuteList.Items.Add(id.ToString(), name, -1);
                }
            }
        }

        /// <summary>
        /// Id of the mute-list transfer in progress, chosen at random in MuteListUpdateCallback;
        /// SendXferPacketCallback accepts only packets that carry it.
        /// </summary>
        ulong XferID = 0;
        /// <summary>The cut entry at the end of the last packet of the transfer.</summary>
        byte[] MuteRest = new byte[0];
        private void MuteListUpdateHandler(Packet packet, Simulator sim)
        {
            try
            {
                BeginInvoke(new NetworkManager.PacketCallback(MuteListUpdateCallback), packet, sim);
            }
            catch
            { }
        }

        /// <summary>
        /// Asks the server for the mute file it names, under a fresh random id. It also clears
        /// MuteRest so that no tail from an earlier transfer is joined to the new one.
        /// </summary>
        private void MuteListUpdateCallback(Packet packet, Simulator sim)
        {
            MuteListUpdatePacket mute = (MuteListUpdatePacket)packet;
            RequestXferPacket request = new RequestXferPacket();
            request.XferID.DeleteOnCompletion = true;
            request.XferID.Filename = mute.MuteData.Filename;
            request.XferID.FilePath = 4;
            XferID = Helpers.BytesToUInt64(LLUUID.Random().GetBytes());
            MuteRest = new byte[0];
            request.XferID.ID = XferID;
            request.XferID.UseBigPackets = false;
            request.XferID.VFileID = LLUUID.Zero;
            request.XferID.VFileType = -1;

            CommTab.BotFrm.Bot.Network.SendPacket(request);
            // The file holds the whole list, so the view is emptied here, once a transfer, and
            // each of its packets adds its entries.
            MuteList.Items.Clear();
        }

        /// <summary>
        /// Must run on the UI thread; the constructor's OnFriendOffline handler posts it there.
        /// Every row with the friend's UUID gets icon 0 and a regular font, and the FriendInfo in
        /// its Tag is marked offline.
        /// </summary>
        void Friends_OnFriendOffline(FriendInfo e)
        {
            Friendlist.BeginUpdate();
            lock (Friendlist.Items)
            {
                foreach (ListViewItem item in Friendlist.Items)
                {
                    if (item.Tag is FriendInfo)
                    {
                        FriendInfo friend = (FriendInfo)item.Tag;
                        if (e.UUID == friend.UUID)
                        {
                            friend.IsOnline = false;
                            item.ImageIndex = 0;
                            item.Font = new Font(item.Font, FontStyle.Regular);
                        }
                    }
                }
            }
            Friendlist.EndUpdate();
            Friendlist.Refresh();
        }

        void Friends_OnFriendOnline(FriendInfo e)
        {
            try
            {
                BeginInvoke(new FriendsManager.FriendOnlineEvent(MarkFriendOnline), e);
            }
            catch
            { }
        }

        /// <summary>
        /// Mirrors Friends_OnFriendOffline: matching rows get icon 1 and a bold font, and their
        /// FriendInfo has IsOnline set.
        /// </summary>
        void MarkFriendOnline(FriendInfo e)
        {
            Friendlist.BeginUpdate();
            lock (Friendlist.Items)
            {
                foreach (ListViewItem item in Friendlist.Items)
                {
                    if (item.Tag is FriendInfo)
                    {
                        FriendInfo friend = (FriendInfo)item.Tag;
                        if (e.UUID == friend.UUID)
                        {
                            friend.IsOnline = true;
                            item.ImageIndex = 1;
                            item.Font = new Font(item.Font, FontStyle.Bold);
                        }
                    }
                }
            }
            Friendlist.EndUpdate();
            Friendlist.Refresh();
        }

        /// <summary>
        /// Each row whose friend UUID is in the dictionary gets that name as its FriendInfo name,
        /// item key and text. Other rows keep their current text.
        /// </summary>
        void Avatars_OnAvatarNames(Dictionary<LLUUID, string> names)
        {
            try
            {
                BeginInvoke(new AvatarManager.AvatarNamesCallback(
                    delegate(Dictionary<LLUUID, string> Names)
                    {
                        Friendlist.BeginUpdate();
                        foreach (ListViewItem item in Friendlist.Items)
                        {
                            if (item.Tag is FriendInfo)
                            {
                                FriendInfo friend = (FriendInfo)item.Tag;
                                if (Names.ContainsKey(friend.UUID))
                                {
                                    string name = Names[friend.UUID];
                                    friend.Name = name;
                                    item.Name = name;
                                    item.Text = name;
                                }
                            }
                        }
                        Friendlist.EndUpdate();
                        Friendlist.Refresh();
                    }
                    ), names);
            }
            catch { }
        }

#endregion

        /// <summary>
        /// Rebuilds the friend list from the bot's current friends, then asks for missing names and
        /// for the mute list.
        /// </summary>
        public void CallOnLogin()
        {
            Friendlist.Items.Clear();
            List<FriendInfo> friendsList = CommTab.BotFrm.Bot.Friends.FriendsList();
            List<LLUUID> UnknownFriendsList = new List<LLUUID>();

            foreach (FriendInfo friend in friendsList)
            {
                string name = friend.Name;
                // A friend with no name yet shows its UUID until Avatars_OnAvatarNames renames the
                // row; its id is queued for the name request below.
                if (friend.Name == null)
                {
                    name = friend.UUID.ToString();
                    UnknownFriendsList.Add(friend.UUID);
                }
                ListViewItem newItem = new ListViewItem(name);
                if (friend.IsOnline)
                {
                    newItem.ImageIndex = 1;
                    newItem.Font = new Font(newItem.Font, FontStyle.Bold);
                }
                else
                {
                    newItem.ImageIndex = 0;
                }
                newItem.Tag = friend;
                // The second-column subitem is "X" if the friend can see the bot online and blank
                // otherwise; the map column gets no subitem here.
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem(newItem, (friend.CanSeeMeOnline ? "X" : "")));
                Friendlist.Items.Add(newItem);
            }
            CommTab.BotFrm.Bot.Avatars.RequestAvatarNames(UnknownFriendsList);
            // A reply of type MuteListUpdate goes to MuteListUpdateHandler, which starts the
            // transfer that ParseMuteList reads.
            MuteListRequestPacket muteRequest = new MuteListRequestPacket();
            muteRequest.AgentData.AgentID = CommTab.BotFrm.Bot.Self.AgentID;
            muteRequest.AgentData.SessionID = CommTab.BotFrm.Bot.Self.SessionID;
            muteRequest.MuteData.MuteCRC = 0;
            CommTab.BotFrm.Bot.Network.SendPacket(muteRequest);
        }

        /// <summary>
        /// Does nothing when the list is already shown. Otherwise it empties the content and right
        /// panels and places the list. It turns the matching button red and the others black. Only
        /// the friend list brings back the Send IM strip.
        /// </summary>
        public void SetListView(ListView listview)
        {
            if (CurrentListView != listview)
            {
                toolStripContainer1.RightToolStripPanel.Controls.Clear();
                toolStripContainer1.ContentPanel.Controls.Clear();

                CurrentListView = listview;
                toolStripContainer1.ContentPanel.Controls.Add(CurrentListView);
                if (CurrentListView == Friendlist)
                {
                    btnFriends.ForeColor = Color.Red;
                    btnGroups.ForeColor = Color.Black;
                    btnMuteList.ForeColor = Color.Black;
                    toolStripContainer1.RightToolStripPanel.Controls.Add(toolStrip2);
                }
                else if (CurrentListView == GroupList)
                {
                    btnFriends.ForeColor = Color.Black;
                    btnGroups.ForeColor = Color.Red;
                    btnMuteList.ForeColor = Color.Black;
                }
                else if (CurrentListView == MuteList)
                {
                    btnFriends.ForeColor = Color.Black;
                    btnGroups.ForeColor = Color.Black;
                    btnMuteList.ForeColor = Color.Red;
                }
            }
        }

        private void btnFriendList_Click(object sender, EventArgs e)
        {
            SetListView(Friendlist);
        }

        /// <summary>
        /// Collects the selected friends; SendIMToFriends acts only when exactly one is selected.
        /// </summary>
        private void Friendlist_ItemActivate(object sender, EventArgs e)
        {
            List<FriendInfo> selectedFriends = new List<FriendInfo>();
            foreach (ListViewItem selected in Friendlist.SelectedItems)
            {
                if (selected.Tag is FriendInfo)
                {
                    selectedFriends.Add((FriendInfo)selected.Tag);
                }
            }
            SendIMToFriends(selectedFriends, true);
        }

        private void btnMuteList_Click(object sender, EventArgs e)
        {
            SetListView(MuteList);
        }

        private void SendIM(object sender, EventArgs e)
        {
            List<FriendInfo> selectedAgents = new List<FriendInfo>();
            foreach (ListViewItem selected in Friendlist.SelectedItems)
            {
                if (selected.Tag is FriendInfo)
                {
                    selectedAgents.Add((FriendInfo)selected.Tag);
                }
            }
            SendIMToFriends(selectedAgents, true);
        }

        /// <summary>
        /// Acts only for a single friend. It reuses the session id of an open single IM with that
        /// friend if one exists, or a new random id otherwise. It then gets the session from
        /// CommTab and focuses its window when focusWindow is set.
        /// </summary>
        private void SendIMToFriends(List<FriendInfo> friends, bool focusWindow)
        {
            if (friends.Count > 0)
            {
                if (friends.Count == 1)
                {

                    FriendInfo friend = friends[0];
                    LLUUID currentSession = LLUUID.Zero;
                    foreach (CommunicationObject comObj in CommTab.GetIMObjects().Values)
                    {
                        if (comObj.type == CommunicationObject.CommunicationType.SingleInstantMessage)
                        {
                            if (comObj.targetID == friend.UUID)
                            {
                                currentSession = comObj.sessionID;
                                break;
                            }
                        }
                    }
                    CommunicationObject comObject = CommTab.GetIMSession((currentSession == LLUUID.Zero) ? LLUUID.Random() : currentSession, friend.UUID, friend.Name);
                    if (focusWindow)
                    {
                        CommTab.FocusIMWindow(comObject.sessionID);
                    }
                }
            }
        }
    }
}
