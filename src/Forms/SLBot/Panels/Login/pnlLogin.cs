/*
 * Login panel of the bot form. It reads name, password, grid and start location, writes them into
 * the form's current BotConfig, saves the registry through Program.rg and then starts the network
 * login. Choosing a saved name swaps the form's config and reloads it. Choosing or typing a grid
 * sets the bot's login server. Enter in any input field clicks the login button, and the form's
 * LoggingIn flag stops a second login while one is running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using libsecondlife;
using libsecondlife.Packets;
using RenriVex.Forms.SLBot;

namespace RenriVex.Forms.SLBot.Panels.Login
{
    public class pnlLogin : UserControl
    {        
        frmSLBOT botform;
        public Panel panel1;
        public ComboBox cbBotName;
        public CheckBox cbRememberPass;
        public ComboBox cbGridServer;
        public ComboBox cbStartLocation;
        public Label label22;
        public Label label19;
        public Label label6;
        public Label label5;
        public Label label7;
        public Label label8;
        public Label label10;
        public TextBox tbPassword;
        public Button btnLogin;
        private System.ComponentModel.IContainer components = null;

        public pnlLogin(frmSLBOT botform)
        {
            this.botform = botform;
            InitializeComponent();
        }

        /// <summary>
        /// Shared KeyPress handler for the name, password, grid, start location and remember boxes.
        /// Enter is swallowed and turned into a login click.
        /// </summary>
        private void tbPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                this.btnLogin.Focus();
                this.btnLogin.PerformClick();
            }

        }

        private void cbBotName_SelectedValueChanged(object sender, EventArgs e)
        {
            // Items of the name box are expected to be BotConfig objects, because the cast fails
            // on anything else.
            this.botform.BotConf = (BotConfig)cbBotName.SelectedItem;
            this.botform.LoadConfig(this.botform.BotConf);
        }

        public void cbGridServer_SelectedValueChanged(object sender, EventArgs e)
        {
            // The two listed grids map to fixed servers, and any other text is used lower-cased as
            // the server itself. The login path is then appended in every case, so choosing "Main"
            // gives the main server followed by /cgi-bin/login.cgi.
            if (cbGridServer.Text.ToLower() == "aditi(beta)")
                this.botform.Bot.Settings.LOGIN_SERVER = "https://login.aditi.lindenlab.com/";
            else if (cbGridServer.Text.ToLower() == "main")
                this.botform.Bot.Settings.LOGIN_SERVER = "https://login.agni.lindenlab.com/";
            else this.botform.Bot.Settings.LOGIN_SERVER = cbGridServer.Text.ToLower();

            this.botform.Bot.Settings.LOGIN_SERVER += "/cgi-bin/login.cgi";
        }

        // login
        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (botform.LoggingIn == true)
            {
                return;
            }
            // Exactly one space is required. "First Last" splits into 2 parts, while "First  Last"
            // or a trailing space gives 3 and is rejected with an error box, because the split
            // happens before any trimming.
            if (cbBotName.Text.Split(' ').Length == 2)
            {
                // Another name is another bot: a new entry, so the saved one is not overwritten.
                if (cbBotName.Text.Trim().ToLower() != this.botform.BotConf.ToString().ToLower())
                    this.botform.BotConf = new BotConfig("", "", this.botform.BotConf.BotOwner, "last");
                this.botform.BotConf.ParseFullName(cbBotName.Text.Trim());

                // If remembering is off, any stored password is cleared.
                if (cbRememberPass.Checked)
                {
                    // A 35-character text starting with "$1$" is kept as an already hashed
                    // password, so it is not hashed a second time. Any other text is stored as its
                    // MD5.
                    if (tbPassword.Text.Length == 35 && tbPassword.Text.StartsWith("$1$"))
                    {
                        this.botform.BotConf.PassWord = tbPassword.Text;
                    }
                    else this.botform.BotConf.PassWord = Helpers.MD5(tbPassword.Text);
                }
                else botform.BotConf.PassWord = "";

                this.botform.BotConf.GridServer = cbGridServer.Text;
                // A typed grid fires no selection change, so the login server follows the box here.
                cbGridServer_SelectedValueChanged(this, null);
                this.botform.BotConf.StartLocation = cbStartLocation.Text;
                // The config is added and saved before the login starts, so the entered details
                // are kept even if the login then fails.
                Program.rg.AddBot(this.botform.BotConf);
                Program.rg.Save();

                //start bot
                botform.LoggingIn = true;
                // The flag and the disabled panel block another click while this login is in
                // progress.
                this.Enabled = false;
                botform.Bot.Networking.Login(botform.BotConf.FirstName, botform.BotConf.LastName, tbPassword.Text, cbStartLocation.Text);
                botform.Text = "Torneno' bot Login Window v0.705 [" + botform.BotConf.FirstName + " " + botform.BotConf.LastName + "] (Logging in...)";
                // Listeners of the form receive the new full name.
                botform.FireBotFormEvent(BotFormEventType.NAME_CHANGED, botform.BotConf.FirstName + " " + botform.BotConf.LastName);
                
            }
            else
            {
                MessageBox.Show(LanguageStrings.ErrorInvalidName, LanguageStrings.Error, MessageBoxButtons.OK);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.cbRememberPass = new CheckBox();
            this.cbGridServer = new ComboBox();
            this.cbStartLocation = new ComboBox();
            this.label22 = new Label();
            this.cbBotName = new ComboBox();
            this.label19 = new Label();
            this.label6 = new Label();
            this.label5 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label10 = new Label();
            this.tbPassword = new TextBox();
            this.btnLogin = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbRememberPass);
            this.panel1.Controls.Add(this.cbGridServer);
            this.panel1.Controls.Add(this.cbStartLocation);
            this.panel1.Controls.Add(this.label22);
            this.panel1.Controls.Add(this.cbBotName);
            this.panel1.Controls.Add(this.label19);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.tbPassword);
            this.panel1.Controls.Add(this.btnLogin);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(604, 432);
            this.panel1.TabIndex = 9;
            // 
            // cbRememberPass
            // 
            this.cbRememberPass.Anchor = AnchorStyles.None;
            this.cbRememberPass.AutoSize = true;
            this.cbRememberPass.Location = new Point(440, 179);
            this.cbRememberPass.Name = "cbRememberPass";
            this.cbRememberPass.Size = new Size(126, 17);
            this.cbRememberPass.TabIndex = 22;
            this.cbRememberPass.Text = "Remember Password";
            this.cbRememberPass.UseVisualStyleBackColor = true;
            this.cbRememberPass.KeyPress += new KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // cbGridServer
            // 
            this.cbGridServer.Anchor = AnchorStyles.None;
            this.cbGridServer.FormattingEnabled = true;
            this.cbGridServer.Items.AddRange(new object[] {
            "Main",
            "Aditi(Beta)"});
            this.cbGridServer.Location = new Point(255, 230);
            this.cbGridServer.Name = "cbGridServer";
            this.cbGridServer.Size = new Size(179, 21);
            this.cbGridServer.TabIndex = 3;
            this.cbGridServer.Text = "Main";
            this.cbGridServer.KeyPress += new KeyPressEventHandler(this.tbPassword_KeyPress);
            this.cbGridServer.SelectedValueChanged += new EventHandler(this.cbGridServer_SelectedValueChanged);
            // 
            // cbStartLocation
            // 
            this.cbStartLocation.Anchor = AnchorStyles.None;
            this.cbStartLocation.FormattingEnabled = true;
            this.cbStartLocation.Items.AddRange(new object[] {
            "last",
            "home"});
            this.cbStartLocation.Location = new Point(255, 203);
            this.cbStartLocation.Name = "cbStartLocation";
            this.cbStartLocation.Size = new Size(179, 21);
            this.cbStartLocation.TabIndex = 3;
            this.cbStartLocation.Text = "last";
            this.cbStartLocation.KeyPress += new KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // label22
            // 
            this.label22.Anchor = AnchorStyles.None;
            this.label22.AutoSize = true;
            this.label22.Location = new Point(170, 233);
            this.label22.Name = "label22";
            this.label22.Size = new Size(57, 13);
            this.label22.TabIndex = 21;
            this.label22.Text = "GridServer";
            // 
            // cbBotName
            // 
            this.cbBotName.Anchor = AnchorStyles.None;
            this.cbBotName.FormattingEnabled = true;
            this.cbBotName.Location = new Point(255, 150);
            this.cbBotName.Name = "cbBotName";
            this.cbBotName.Size = new Size(179, 21);
            this.cbBotName.TabIndex = 1;
            this.cbBotName.KeyPress += new KeyPressEventHandler(this.tbPassword_KeyPress);
            this.cbBotName.SelectedValueChanged += new EventHandler(this.cbBotName_SelectedValueChanged);
            // 
            // label19
            // 
            this.label19.Anchor = AnchorStyles.None;
            this.label19.AutoSize = true;
            this.label19.Location = new Point(170, 206);
            this.label19.Name = "label19";
            this.label19.Size = new Size(69, 13);
            this.label19.TabIndex = 21;
            this.label19.Text = "Start location";
            // 
            // label6
            // 
            this.label6.Anchor = AnchorStyles.None;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(172, 333);
            this.label6.Name = "label6";
            this.label6.Size = new Size(170, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "when you login you do accept that";
            // 
            // label5
            // 
            this.label5.Anchor = AnchorStyles.None;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(225, 320);
            this.label5.Name = "label5";
            this.label5.Size = new Size(207, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "use this tool legally or else its your own risk";
            // 
            // label7
            // 
            this.label7.Anchor = AnchorStyles.None;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(172, 307);
            this.label7.Name = "label7";
            this.label7.Size = new Size(142, 13);
            this.label7.TabIndex = 15;
            this.label7.Text = "This tool is created by Torneno";
            // 
            // label8
            // 
            this.label8.Anchor = AnchorStyles.None;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(170, 180);
            this.label8.Name = "label8";
            this.label8.Size = new Size(53, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Password";
            // 
            // label10
            // 
            this.label10.Anchor = AnchorStyles.None;
            this.label10.AutoSize = true;
            this.label10.Location = new Point(170, 153);
            this.label10.Name = "label10";
            this.label10.Size = new Size(35, 13);
            this.label10.TabIndex = 10;
            this.label10.Text = "Name";
            // 
            // tbPassword
            // 
            this.tbPassword.Anchor = AnchorStyles.None;
            this.tbPassword.Location = new Point(255, 177);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new Size(179, 20);
            this.tbPassword.TabIndex = 2;
            this.tbPassword.UseSystemPasswordChar = true;
            this.tbPassword.KeyPress += new KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // btnLogin
            // 
            this.btnLogin.Anchor = AnchorStyles.None;
            this.btnLogin.Location = new Point(352, 257);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(82, 25);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // pnlLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "pnlLogin";
            this.Size = new Size(604, 432);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
