using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using libsecondlife;
using RenriVex.Forms.SLBot.Panels.Login;
using RenriVex.Forms.SLBot.Panels.TabBoard;

namespace RenriVex
{
    public class frmSLBOT : Form
    {
        public  delegate void BotFormCallback(frmSLBOT who, BotFormEventType what, string data);
        public event BotFormCallback OnBotFormEvent;
        public BotConfig BotConf = new BotConfig("", "", "", "last");
        public bool LoggingIn = false;

        private System.ComponentModel.IContainer components = null;
        public UserControl CurrentPanel;
        public pnlLogin LoginPanel;
        public pnlTabBoard TabBoardPanel;
        public BotCore Bot = new BotCore();

#region Constructor and Destructor
        public frmSLBOT()
        {
            InitializeComponent();

            // The tab board must be built before the login panel and before SetBotOwner, because
            // SetBotOwner writes to TabBoardPanel.tbBotOwner. Adding it first and then swapping in
            // the login panel leaves the login panel showing at start.
            TabBoardPanel = new pnlTabBoard(this);
            TabBoardPanel.Dock = DockStyle.Fill;
            ChangePanel(TabBoardPanel);

            LoginPanel = new pnlLogin(this);
            LoginPanel.Dock = DockStyle.Fill;
            ChangePanel(LoginPanel);

            List<BotConfig> confs = Program.rg.GetBotConfigs();
            LoginPanel.cbBotName.BeginUpdate();
            // Locks the list the config store handed out, so it cannot change while the combo box
            // is being filled.
            lock (confs)
            {
                foreach (BotConfig bot in confs) //Populate the botNames box
                    LoginPanel.cbBotName.Items.Add(bot);
            }
            LoginPanel.cbBotName.EndUpdate();
            Program.rg.OnBotAdded += new Configuration.BotAddedHandler(Botname_OnBotAdded);
            Bot.OnBotEvent += new BotCore.SLBOTCallback(delegate(SLBOTEventType e, object data)
            {
                try
                {
                    // Marshals the bot event onto the UI thread, since the bot raises events from
                    // its own thread. If the form is already disposed, the event is dropped
                    // instead of throwing.
                    BeginInvoke(new BotCore.SLBOTCallback(OnBotEvent), e, data);
                }
                catch (ObjectDisposedException) { }
            });

            this.Text = "Torneno' bot v0.705 " + Program.BuildDate;
            SetBotOwner(Program.owner);
        }

        protected override void Dispose(bool disposing)
        {
            // The config store outlives the window, so it must stop calling the closed window.
            if (disposing)
                Program.rg.OnBotAdded -= new Configuration.BotAddedHandler(Botname_OnBotAdded);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endregion

#region Load Config
        public void LoadConfig(BotConfig conf)
        {
            // Update the login panel
            if (!String.IsNullOrEmpty(conf.PassWord))
            {
                LoginPanel.tbPassword.Text = conf.PassWord;
                // Tag is true only when the password came from saved settings, and null otherwise.
                LoginPanel.tbPassword.Tag = true;
                LoginPanel.cbRememberPass.Checked = true;
            }
            else
            {
                LoginPanel.tbPassword.Text = "";
                LoginPanel.tbPassword.Tag = null;
                LoginPanel.cbRememberPass.Checked = false;
            }
            TabBoardPanel.PandoBotTab.tbPandoraBotID.Text = conf.PandoraID;
            LoginPanel.cbStartLocation.Text = conf.StartLocation;
            LoginPanel.cbGridServer.Text = conf.GridServer;
            // Calls the grid server handler directly so whatever depends on the grid server
            // follows the loaded value.
            LoginPanel.cbGridServer_SelectedValueChanged(this, null);
            SetBotOwner(conf.BotOwner);
        }
#endregion

#region Form Functions
        /// <summary>
        /// Fires the form event delegate.
        /// </summary>
        /// <param name="what">What happened.</param>
        /// <param name="data">The event data.</param>
        public void FireBotFormEvent(BotFormEventType what, string data)
        {
            // The null check lets the event fire safely when no listener is attached.
            if (OnBotFormEvent != null)
                OnBotFormEvent(this, what, data);
        }

        /// <summary>
        /// Changes the panel.
        /// </summary>
        /// <param name="panel">The new panel.</param>
        private void ChangePanel(UserControl panel)
        {
            // Switching to the panel already shown does nothing, which avoids needless clearing
            // and re-adding.
            if (CurrentPanel != panel)
            {
                CurrentPanel = panel;
                // Clears every child control, so the form only ever hosts one panel at a time.
                this.Controls.Clear();
                this.Controls.Add(panel);
            }
        }
#endregion

#region Delegates

#region Botname_OnBotAdded
        /// <summary>
        /// Fires when a new botname is added. Updates the login box.
        /// </summary>
        /// <param name="configs">The values of the configs dictionary.</param>
        private void Botname_OnBotAdded(List<BotConfig> configs)
        {
            LoginPanel.cbBotName.BeginUpdate();
            // The list is rebuilt from the full config set each time, so an added bot never leaves
            // a duplicate entry.
            LoginPanel.cbBotName.Items.Clear();
            lock (configs)
            {
                foreach (BotConfig bot in configs) //Populate the botNames box
                    LoginPanel.cbBotName.Items.Add(bot);
            }
            LoginPanel.cbBotName.EndUpdate();
        }
#endregion

#region OnBotEvent
        /// <summary>
        /// Fires when the bot has an event.
        /// </summary>
        /// <param name="what">The event.</param>
        /// <param name="data">The event data.</param>
        private void OnBotEvent(SLBOTEventType what, object data)
        {
            // The tab board goes on the window before it hears ONLINE, so the replies to what its
            // tabs ask at login find a window handle.
            if (what == SLBOTEventType.ONLINE) ChangePanel(TabBoardPanel);
            TabBoardPanel.OnBotEvent(what, data);
            Thread thread;
            if (what == SLBOTEventType.OFFLINE)
            {
                if ((string)data == "loginfail")
                {
                    MessageBox.Show("Login failed for an unknown reason. Please check your configuration, name and password.");
                    LoggingIn = false;
                }
                else if ((string)data == "notbot")
                {
                    MessageBox.Show("This account is not allowed to use Torneno' bot.");
                    LoggingIn = false;
                }
                else
                {
                    ChangePanel(LoginPanel);
                    if (OnBotFormEvent != null)
                        OnBotFormEvent(this, BotFormEventType.LOGGEDOFF, BotConf.FirstName + " " + BotConf.LastName);
                }
                // The login panel was disabled by the login; another try or another bot can be
                // picked now.
                LoginPanel.Enabled = true;
                // Puts back the offline title after any sign-out or failed sign-in.
                this.Text = "Torneno' bot v0.705 " + Program.BuildDate;
            }
            else if (what == SLBOTEventType.ONLINE)
            {
                // While online, the title shows the signed-in account name instead of the build
                // date.
                this.Text = "Torneno' bot v0.705 [" + BotConf.FirstName + " " + BotConf.LastName + "]";
                if (OnBotFormEvent != null)
                    OnBotFormEvent(this, BotFormEventType.LOGGEDIN, BotConf.FirstName + " " + BotConf.LastName);
                // Looks up the owner only on a live connection. The lookup is silent and passes
                // "nomsg", so signing in sends no message.
                if (Bot.Network.Connected) Bot.FindPeople(BotConf.BotOwner, PeopleFindAction.BotOwner | PeopleFindAction.SilentFinding, new CommunicationInfo(CommunicationType.UserInterface), new string[] { "nomsg" });
                // The MSN bridge opens for a bot with communication enabled, when an account is set.
                string msnEmail = System.Configuration.ConfigurationManager.AppSettings["MsnEmail"];
                if (BotConf.Communicationenabled && !String.IsNullOrEmpty(msnEmail) && Bot.MSNConnection == null)
                    Bot.ConnectMSN(msnEmail, System.Configuration.ConfigurationManager.AppSettings["MsnPassword"]);
                // The sign-in attempt ends here as well as on failure, so LoggingIn is false once
                // the outcome is known.
                LoggingIn = false;
            }
            else if (what == SLBOTEventType.DIALOGBOX)
            {
                // The message box runs on its own thread so its modal loop does not hold up the UI
                // thread while the bot keeps raising events.
                thread = new Thread(new ParameterizedThreadStart(frmSLBOT.showdialog));
                thread.Start((string)data);
            }
        }
#endregion

#region showdialog
        /// <summary>
        /// Helper function for SLBOTEventTypes.DIALOGBOX. Creates a dialog box with a specified message text.
        /// </summary>
        /// <param name="message">The message (string).</param>
        public static void showdialog(object message)
        {
            MessageBox.Show(message.ToString());
        }
#endregion

#region SetBotOwner
        /// <summary>
        /// Sets the botOwner.
        /// </summary>
        /// <param name="owner">The BotOwner.</param>
        public void SetBotOwner(string owner)
        {
            //remove last bot owner.
            Bot.BotOwnerKey = LLUUID.Zero;
            // Add new bot owner
            if (Bot.Network.Connected)
                Bot.FindPeople(owner, PeopleFindAction.BotOwner, new CommunicationInfo(CommunicationType.UserInterface), null);
            // The config keeps the trimmed name and is saved right away, so the change survives a
            // restart.
            BotConf.BotOwner = owner.Trim();
            Program.rg.Save();
            Bot.BotOwner = owner;
            TabBoardPanel.tbBotOwner.Text = owner;
        }
#endregion

#region frmSLBOT_FormClosing
        /// <summary>
        /// Fires when the form is about to be closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event args specifying what is being closed.</param>
        private void frmSLBOT_FormClosing(object sender, FormClosingEventArgs e) //Fires when the form is closing.
        {
            // Shuts the network down before CLOSE goes out, so listeners only see the close after
            // the disconnect has started.
            if (Bot.Network.Connected) Bot.Network.Shutdown(NetworkManager.DisconnectType.ClientInitiated);
            if (OnBotFormEvent != null)
                OnBotFormEvent(this, BotFormEventType.CLOSE, "");
        }
#endregion

#region frmSLBOT_Resize
        /// <summary>
        /// Fires when the form is resized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void frmSLBOT_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                // The window is hidden rather than left minimized.
                Hide();
            }
        }
#endregion

#region twozeros
        /// <summary>
        /// Converts 0-9 to 00-09
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns>The number as a string.</returns>
        public static string twozeros(int number) //turns 0-9 to 00-09
        {
            // Pads one-digit values, for example 7 gives "07" and 12 gives "12".
            if (number < 10) return ("0" + number.ToString());
            else return number.ToString();
        }
#endregion

#endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSLBOT));
            this.SuspendLayout();
            // 
            // frmSLBOT
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 340);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Name = "frmSLBOT";
            this.Text = "Torneno\' bot Login Window [Offline Client]";
            this.Resize += new System.EventHandler(this.frmSLBOT_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSLBOT_FormClosing);
            this.ResumeLayout(false);

        }
    }
}
