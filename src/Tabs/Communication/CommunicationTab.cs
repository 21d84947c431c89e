/*
 * Hosts the chat UI, where a toolbar switches the content area between a friends list, the local
 * chat panel and one panel per instant-message session. IM sessions are kept in IMSessions, keyed
 * by session ID. Each session also gets a toolbar button whose Tag holds that same ID, and the
 * focus, flash, check and close methods find the button through it. SetCurrentPanel alone decides
 * what is shown and sets curCommObject. The send methods then use curCommObject to route typed
 * text either to local chat or to the current IM session.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using libsecondlife;
using libsecondlife.TestClient;
using System.ComponentModel;

namespace RenriVex.Tabs.Communication
{
    public partial class CommunicationTab : UserControl
    {
        #region objects

        private IContainer components = null;

        public frmSLBOT BotFrm = null;

        //current communicationobject. either local chat or an IM session
        private CommunicationObject curCommObject = null;

        //panel. shows a list of friends that u can click if u want an IM session with em
        private CommunicationFriends CommunicationFriendsObject = null;

        //Local Chat
        private CommunicationObject LocalChat = null;

        //IM Sessions list
        private Dictionary<LLUUID, CommunicationObject> IMSessions = new Dictionary<LLUUID, CommunicationObject>();

        #endregion objects

        #region Constructor

        /// <summary>
        /// Creates the friends panel and the local chat object first, and selects the friends panel
        /// only after InitializeComponent, because SetCurrentPanel works on toolStrip1 and
        /// splitContainer1, which InitializeComponent creates.
        /// </summary>
        public CommunicationTab(frmSLBOT botform)
        {
            BotFrm = botform;
            CommunicationFriendsObject = new CommunicationFriends(this);
            LocalChat = new CommunicationObject(BotFrm.Bot);

            InitializeComponent();

            //start screen is friendlist
            SetCurrentPanel(CommunicationFriendsObject);

        }

        #endregion Constructor

        #region IM stuff

        public Dictionary<LLUUID, CommunicationObject> GetIMObjects()
        {
            return IMSessions;
        }

        /// <summary>
        /// Returns the existing session for the ID, or creates one and adds its toolbar button.
        /// ReceiverID and ReceiverName are used only when creating, so the button keeps the name
        /// from the session's first message.
        /// </summary>
        public CommunicationObject GetIMSession(LLUUID Session, LLUUID ReceiverID, string ReceiverName)
        {
            CommunicationObject ret = null;

            //finding exist IM session
            if (IMSessions.ContainsKey(Session))
            {
                ret = IMSessions[Session];
            }
            else //making new one
            {
                CommunicationObject newSession = new CommunicationObject(BotFrm.Bot, ReceiverID, Session);
                IMSessions.Add(Session, newSession);

                ((CommunicationIMPanel)newSession.panel).OnClose += new CommunicationIMPanel.Close(IMPanel_OnClose);

                ToolStripButton newButton = new ToolStripButton("[IM] " + ReceiverName);
                newButton.Click += new EventHandler(IMWindowButton_Click);
                // The Tag ties the button to its session; IMWindowButton_Click, IMPanel_OnClose
                // and the flash and check methods all find buttons by it.
                newButton.Tag = Session;

                this.toolStrip1.Items.Add(newButton);

                ret = newSession;
            }

            return ret;
        }

        /// <summary>
        /// PerformClick raises the button's Click event, so showing the session goes through
        /// IMWindowButton_Click and SetCurrentPanel just as a user click would.
        /// </summary>
        public void FocusIMWindow(LLUUID Session)
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                if (item.Tag is LLUUID && (LLUUID)item.Tag == Session)
                {
                    if (item is ToolStripButton)
                    {
                        ToolStripButton button = (ToolStripButton)item;
                        button.PerformClick();
                    }
                }
            }
        }

        /// <summary>
        /// Red text marks a session with unread messages; RemoveMessageFlash sets it back to black
        /// when the session is shown.
        /// </summary>
        public void IncomingMessageFlash(LLUUID Session)
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                if (item.Tag is LLUUID && (LLUUID)item.Tag == Session)
                {
                    item.ForeColor = Color.Red;
                }
            }
        }
        
        public void IMWindowButtonChecked(LLUUID Session, bool check)
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                if (item.Tag is LLUUID && (LLUUID)item.Tag == Session)
                {
                    if (item is ToolStripButton)
                    {
                        ToolStripButton button = (ToolStripButton)item;
                        button.CheckState = (check ? CheckState.Checked : CheckState.Unchecked);
                    }
                }
            }
        }

        public void RemoveMessageFlash(LLUUID Session)
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                if (item.Tag is LLUUID && (LLUUID)item.Tag == Session)
                {
                    item.ForeColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Runs when an IM panel closes: it removes the session's button, moves the view to local
        /// chat if that session was showing, and then drops the session from IMSessions.
        /// </summary>
        void IMPanel_OnClose(LLUUID session)
        {
            ToolStripItem closedButton = null;

            // The matching button is only remembered inside the loop and removed afterwards,
            // because removing from Items while enumerating it would throw.
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                if (item.Tag is LLUUID)
                {
                    if ((LLUUID)item.Tag == session)
                    {
                        closedButton = item;
                    }
                }
            }

            if (closedButton != null)
            {
                toolStrip1.Items.Remove(closedButton);
            }

            if (curCommObject.panel is CommunicationIMPanel)
                if (((CommunicationIMPanel)curCommObject.panel).SessionID == session)
                {
                    tsbLocalChat.PerformClick();
                }

            if (IMSessions.ContainsKey(session))
            {
                IMSessions.Remove(session);
            }
        }

        #endregion IM stuff

        #region Event Handlers

        //This method gets executed when a instant message has been recieved
        public void IncomingInstantMessage(InstantMessage im)
        {
            // Creates the session and its button on the first message that carries a new session
            // ID.
            CommunicationObject CommObj = GetIMSession(im.IMSessionID, im.FromAgentID, im.FromAgentName);

            CommObj.IncomingMessage(im.FromAgentName, im.Message);
            // While the friends list is showing, curCommObject is null and LLUUID.Zero is compared
            // instead, so every incoming IM flashes its button.
            LLUUID currentSessionID = (curCommObject == null ? LLUUID.Zero : curCommObject.sessionID);

            if (currentSessionID != CommObj.sessionID)
            {
                IncomingMessageFlash(CommObj.sessionID);
            }
        }

        void IMWindowButton_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                ToolStripButton button = (ToolStripButton)sender;
                if (button.Tag is LLUUID)
                {
                    LLUUID ID = (LLUUID)button.Tag;
                    // A button whose session has already been removed does nothing.
                    if (IMSessions.ContainsKey(ID))
                    {
                        SetCurrentPanel(IMSessions[ID].panel);
                    }
                }
            }
        }

        public void IncomingLocalChat(string[] data)
        {
            // data must hold at least three entries; the first three are passed on in order.
            LocalChat.IncomingLocalChat(data[0], data[1], data[2]);

            // Turns the Local button red when a chat line arrives while another panel is shown;
            // SetCurrentPanel turns it black again.
            if (curCommObject != this.LocalChat)
                this.tsbLocalChat.ForeColor = Color.Red;
        }

        #endregion Event Handlers

        #region Change Panel

        public void CallOnLogin()
        {
            CommunicationFriendsObject.CallOnLogin();
        }

        /// <summary>
        /// Does nothing if the requested panel is already showing. Otherwise it unchecks every
        /// toolbar button, marks the chosen one, sets curCommObject and replaces the control in the
        /// content area.
        /// </summary>
        public void SetCurrentPanel(UserControl panel)
        {
            UserControl currentPanel = null;

            if (curCommObject != null)
            {
                currentPanel = curCommObject.panel;
            }

            if (panel != currentPanel)
            {
                this.SuspendLayout();

                foreach (ToolStripItem item in toolStrip1.Items)
                {
                    if (item is ToolStripButton)
                    {
                        ToolStripButton button = (ToolStripButton)item;
                        button.CheckState = CheckState.Unchecked;
                    }
                }

                // The friends list has no communication object, so curCommObject becomes null and
                // the input area in Panel2 is collapsed.
                if (panel == CommunicationFriendsObject)
                {
                    this.curCommObject = null;
                    splitContainer1.Panel2Collapsed = true;

                    // The fixed Friends and Local buttons show the selection with Indeterminate,
                    // while IM buttons use Checked.
                    tsbFriends.CheckState = CheckState.Indeterminate;
                }
                else if (panel == LocalChat.panel)
                {
                    this.curCommObject = LocalChat;

                    tsbLocalChat.ForeColor = Color.Black;
                    tsbLocalChat.CheckState = CheckState.Indeterminate;
                }
                else if (panel is CommunicationIMPanel)
                {
                    CommunicationIMPanel imPanel = (CommunicationIMPanel)panel;

                    if (IMSessions.ContainsKey(imPanel.SessionID))
                    {
                        this.curCommObject = IMSessions[imPanel.SessionID];

                        RemoveMessageFlash(imPanel.SessionID);
                        IMWindowButtonChecked(imPanel.SessionID, true);
                    }
                    else
                    {
                        // An IM panel whose session is no longer in IMSessions falls back to
                        // showing local chat.
                        this.curCommObject = LocalChat;
                        tsbLocalChat.CheckState = CheckState.Indeterminate;
                    }
                }
                else
                {
                    // Any other kind of panel is rejected with an exception instead of being
                    // shown.
                    throw new Exception("Unknown Panel Switch in CommunicationTab");
                }

                if (panel != CommunicationFriendsObject)
                    splitContainer1.Panel2Collapsed = false;

                // Only one panel sits in the content area at a time; the friends list is added
                // when curCommObject is null.
                this.toolStripContainer1.ContentPanel.Controls.Clear();

                if (curCommObject != null)
                {
                    this.toolStripContainer1.ContentPanel.Controls.Add(curCommObject.panel);
                }
                else
                {
                    this.toolStripContainer1.ContentPanel.Controls.Add(CommunicationFriendsObject);
                }

                // ResumeLayout(false) ends the batch begun by SuspendLayout without forcing an
                // immediate layout pass.
                this.ResumeLayout(false);
            }
        }

        #endregion Change Panel

        #region Send chat methods

        //Send the current message of the current communication session
        private void tbChatInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the Enter key; marking it handled stops the TextBox from processing it
            // further, and the text is sent instead.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                SendLocalChat();
            }
        }

        private void btnSendChat_Click(object sender, EventArgs e)
        {
            SendLocalChat();
        }

        #endregion Send chat methods

        #region Some void methods that cant be left out
        /// <summary>
        /// Routes the typed text by the current panel's type. A chat panel sends local chat using
        /// the channel and chat type read from the local chat panel, and an IM panel sends through
        /// the current session. Either way, the box is then cleared and refocused for the next
        /// line.
        /// </summary>
        public void SendLocalChat()
        {
            if (curCommObject.panel is CommunicationChatPanel)
            {
                CommunicationChatPanel chatPanel = (CommunicationChatPanel)LocalChat.panel;

                BotFrm.Bot.LocalChat(chatPanel.GetChannel(), tbChatInput.Text, chatPanel.GetChatType());
            }
            else if (curCommObject.panel is CommunicationIMPanel)
            {
                curCommObject.Message(tbChatInput.Text);
            }

            tbChatInput.Text = "";

            tbChatInput.Focus();
        }

        private void CommunicationTab_Load(object sender, EventArgs e)
        {
            // Sets the same texts the designer already assigns.
            btnSendChat.Text = "Send";

            this.tsbFriends.Text = "Friends";
            this.tsbLocalChat.Text = "Local";
        }
        #endregion Some void methods that cant be left out

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only on an explicit Dispose call, then lets the
            // base class release the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
