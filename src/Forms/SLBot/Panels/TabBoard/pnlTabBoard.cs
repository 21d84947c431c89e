/*
 * Holds the tab pages of one bot window and routes bot events to them. The constructor builds the
 * pages, then creates the script system and wires it up, so a script line comes back through
 * Scripts_OnCommandRequest and runs as a bot command or as a script alias. OnBotEvent sends each
 * event type it handles to the tab or control that shows it and ignores the others. Log moves log
 * text onto the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GhettoScript;
using libsecondlife;
using RenriVex.Forms.SLBot.Tabs.Movement;
using RenriVex.Forms.SLBot.Tabs.PandoraBot;
using RenriVex.Tabs.Communication;
using RenriVex.Tabs.Inventory;
using RenriVex.Tabs.LocalObjects;

namespace RenriVex.Forms.SLBot.Panels.TabBoard
{
    /// <summary>
    /// The tabs of a logged-in bot. Each bot event is handed on to the tab that uses it.
    /// </summary>
    public class pnlTabBoard : UserControl
    {
        private frmSLBOT botform;
        private TabControl tabControl1;
        public TextBox tbBotOwner;
        private Button btnSetMaster;
        public Label lblBalance;
        public TextBox tbLog;
        public CommunicationTab CommTab;
        public InventoryTab InvTab;
        public Viewer3DTab ViewerTab;
        public MovementTab MoveTab;
        public PandoraBotTab PandoBotTab;
        public ScriptSystem Scripts;
        private Button btnScriptEditor;
        private Button btnLoadScript;

        public pnlTabBoard(frmSLBOT botform)
        {
            this.botform = botform;
            // The Scripting buttons built here use Scripts in their handlers; those only run on a
            // click, after Scripts has been set below.
            InitializeComponent();

            Scripts = new ScriptSystem(botform);
            Scripts.OnCommandRequest += new CommandRequestDelegate(Scripts_OnCommandRequest);
            Scripts.OnScriptLoaded += new ScriptLoadedDelegate(delegate(string scriptName, int aliasCount, int eventCount)
            {
                Log("Script " + scriptName + " loaded: " + aliasCount + " aliases, " + eventCount + " events.");
            });
        }

        /// <summary>
        /// A script line runs the bot command of that name, as an owner command would; a name that
        /// is no bot command is an alias of the loaded scripts.
        /// </summary>
        private void Scripts_OnCommandRequest(object sender, string commandName, string[] args)
        {
            Command command;
            if (botform.Bot.Commands.TryGetValue(commandName.ToLower(), out command))
            {
                // The command gets the same shape as a typed line, with "/name" first and the
                // script's words after it. Example: "pay" with { "First", "Last", "5" } becomes {
                // "/pay", "First", "Last", "5" } and message "/pay First Last 5".
                string[] cmdline = new string[args.Length + 1];
                cmdline[0] = "/" + commandName;
                args.CopyTo(cmdline, 1);
                // Replies go to the user interface, as for a command typed in the window.
                CommunicationInfo cinf = new CommunicationInfo(CommunicationType.UserInterface);
                cinf.message = String.Join(" ", cmdline);
                command.Execute(cinf, cmdline);
            }
            else
            {
                // Aliases are tried only when no bot command matched, so an alias named like a
                // command, in any case, is never reached.
                Scripts.CallAlias(sender, commandName, args);
            }
        }

        public void OnBotEvent(SLBOTEventType what, object data)
        {
            switch (what)
            {
                case SLBOTEventType.ONLINE:
                    CommTab.CallOnLogin();
                    InvTab.CallOnLogin();
                    break;
                case SLBOTEventType.INSTANTMESSAGE:
                    CommTab.IncomingInstantMessage((InstantMessage)data);
                    break;
                case SLBOTEventType.IMRECVCHAT:
                    CommTab.IncomingLocalChat((string[])data);
                    break;
                case SLBOTEventType.INVENTORYFOLDERDOWNLOADED:
                    // Only folder data is passed on; any other payload of this event is dropped.
                    if (data is InventoryFolder)
                        InvTab.ProcessReceivedFolder((InventoryFolder)data);
                    break;
                case SLBOTEventType.NEWWEARABLEKEYS:
                    InvTab.NewWearableKeys((LLUUID[])data);
                    break;
                case SLBOTEventType.MONEYUPDATE:
                    // The balance shows as the data's text, so 150 becomes "L$ 150".
                    lblBalance.Text = "L$ " + data;
                    break;
                case SLBOTEventType.LOGMSG:
                    Log((string)data);
                    break;
            }
        }

        private void Log(string message)
        {
            // Log can be called off the UI thread. It then queues itself on the UI thread with
            // BeginInvoke, which returns at once without waiting for the text to be added.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Log), message);
                return;
            }
            tbLog.AppendText(message + "\r\n");
        }

        private TabPage AddPage(string caption, Control content)
        {
            TabPage page = new TabPage(caption);
            // Filling the page makes its single control take the whole tab.
            content.Dock = DockStyle.Fill;
            page.Controls.Add(content);
            tabControl1.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// The Main and Scripting pages are plain panels built here. The other pages are the tab
        /// controls, and all are added in the order shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.tbBotOwner = new TextBox();
            this.btnSetMaster = new Button();
            this.lblBalance = new Label();
            this.tbLog = new TextBox();
            this.btnScriptEditor = new Button();
            this.btnLoadScript = new Button();
            this.SuspendLayout();
            // 
            // tbBotOwner, btnSetMaster, lblBalance, tbLog: the Main page
            // 
            this.tbBotOwner.Location = new Point(6, 8);
            this.tbBotOwner.Size = new Size(200, 20);
            this.btnSetMaster.Location = new Point(212, 6);
            this.btnSetMaster.Size = new Size(90, 23);
            this.btnSetMaster.Text = LanguageStrings.SetMaster;
            this.btnSetMaster.Click += new EventHandler(delegate(object o, EventArgs e) { botform.SetBotOwner(tbBotOwner.Text); });
            this.lblBalance.Location = new Point(320, 11);
            this.lblBalance.AutoSize = true;
            this.lblBalance.Text = "L$ -";
            this.tbLog.Location = new Point(6, 36);
            this.tbLog.Size = new Size(520, 260);
            this.tbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbLog.Multiline = true;
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = ScrollBars.Vertical;
            Panel main = new Panel();
            main.Controls.Add(this.tbBotOwner);
            main.Controls.Add(this.btnSetMaster);
            main.Controls.Add(this.lblBalance);
            main.Controls.Add(this.tbLog);
            // 
            // btnScriptEditor, btnLoadScript: the Scripting page
            // 
            this.btnScriptEditor.Location = new Point(6, 6);
            this.btnScriptEditor.Size = new Size(120, 23);
            this.btnScriptEditor.Text = "Script editor";
            this.btnScriptEditor.Click += new EventHandler(delegate(object o, EventArgs e) { Scripts.ShowEditor(); });
            this.btnLoadScript.Location = new Point(132, 6);
            this.btnLoadScript.Size = new Size(120, 23);
            this.btnLoadScript.Text = "Load script";
            this.btnLoadScript.Click += new EventHandler(delegate(object o, EventArgs e) { Scripts.LoadScript(); });
            Panel scripting = new Panel();
            scripting.Controls.Add(this.btnScriptEditor);
            scripting.Controls.Add(this.btnLoadScript);
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = DockStyle.Fill;
            this.CommTab = new CommunicationTab(botform);
            this.InvTab = new InventoryTab(botform);
            this.ViewerTab = new Viewer3DTab(botform);
            this.MoveTab = new MovementTab(botform);
            this.PandoBotTab = new PandoraBotTab(botform);
            AddPage(LanguageStrings.MainTab, main);
            AddPage(LanguageStrings.CommunicationTab, this.CommTab);
            AddPage(LanguageStrings.InventoryTab, this.InvTab);
            AddPage(LanguageStrings.LocalObjectsTab, this.ViewerTab);
            AddPage(LanguageStrings.MovementTab, this.MoveTab);
            AddPage(LanguageStrings.PandoraChatbotTab, this.PandoBotTab);
            AddPage(LanguageStrings.ScriptingTab, scripting);
            // 
            // pnlTabBoard
            // 
            this.Controls.Add(this.tabControl1);
            this.Name = "pnlTabBoard";
            this.Size = new Size(547, 340);
            this.ResumeLayout(false);
        }
    }
}
