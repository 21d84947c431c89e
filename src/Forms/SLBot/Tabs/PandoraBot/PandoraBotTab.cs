/*
 * Settings tab for the Pandora chat bot. Set stores the trimmed ID in the form's BotConfig, saves
 * the registry and applies the checkbox state with that ID. Toggling the checkbox applies its new
 * state at once with the saved ID. Enter in the ID box clicks Set.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex.Forms.SLBot.Tabs.PandoraBot
{
    public class PandoraBotTab : UserControl
    {
        private frmSLBOT botform;
        private Label label18;
        public TextBox tbPandoraBotID;
        private TextBox textBox1;
        private Label label20;
        private Button btnPandoraBotIDSet;
        private CheckBox cbPandoraEnabled;
        /// <summary>
        /// Holds the last ID applied by Set. The checkbox handler reads BotConf.PandoraID instead.
        /// </summary>
        private string BotID = "";
        private System.ComponentModel.IContainer components = null;

        public PandoraBotTab(frmSLBOT botform)
        {
            this.botform = botform;

            InitializeComponent();
        }

        private void btnPandoraBotIDSet_Click(object sender, EventArgs e)
        {
            // Trimmed before saving, so surrounding spaces never reach the config.
            this.BotID = tbPandoraBotID.Text.Trim();
            this.botform.BotConf.PandoraID = this.BotID;
            Program.rg.Save();
            // Passes the checkbox state along with the new ID, so pressing Set while the box is
            // unchecked applies false.
            this.botform.Bot.setPandoraChat(this.cbPandoraEnabled.Checked, this.BotID);
        }

        private void cbPandoraEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Uses the saved ID (loaded with the bot or last applied with Set), not whatever is
            // currently typed in the box.
            this.botform.Bot.setPandoraChat(this.cbPandoraEnabled.Checked, this.botform.BotConf.PandoraID);
        }

        private void tbPandoraBotID_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Marking the key handled keeps the Enter character out of the text box.
                e.Handled = true;
                this.btnPandoraBotIDSet.Focus();
                this.btnPandoraBotIDSet.PerformClick();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PandoraBotTab));
            this.label18 = new Label();
            this.tbPandoraBotID = new TextBox();
            this.textBox1 = new TextBox();
            this.label20 = new Label();
            this.btnPandoraBotIDSet = new Button();
            this.cbPandoraEnabled = new CheckBox();
            this.SuspendLayout();
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new Point(70, 92);
            this.label18.Name = "label18";
            this.label18.Size = new Size(37, 13);
            this.label18.TabIndex = 8;
            this.label18.Text = "Bot ID";
            // 
            // tbPandoraBotID
            // 
            this.tbPandoraBotID.Location = new Point(117, 89);
            this.tbPandoraBotID.Name = "tbPandoraBotID";
            this.tbPandoraBotID.Size = new Size(136, 20);
            this.tbPandoraBotID.TabIndex = 7;
            this.tbPandoraBotID.KeyPress += new KeyPressEventHandler(this.tbPandoraBotID_KeyPress);
            // 
            // textBox1
            // 
            this.textBox1.BackColor = Color.FromArgb(192, 255, 192);
            this.textBox1.ForeColor = Color.Red;
            this.textBox1.Location = new Point(3, 119);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(530, 188);
            this.textBox1.TabIndex = 11;
            this.textBox1.Text = resources.GetString("textBox1.Text");
            this.textBox1.TextAlign = HorizontalAlignment.Center;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new Point(193, 8);
            this.label20.Name = "label20";
            this.label20.Size = new Size(343, 13);
            this.label20.TabIndex = 10;
            this.label20.Text = "You can register a Pandora Chat Bot for Free at www.pandorabots.com";
            // 
            // btnPandoraBotIDSet
            // 
            this.btnPandoraBotIDSet.Location = new Point(259, 88);
            this.btnPandoraBotIDSet.Name = "btnPandoraBotIDSet";
            this.btnPandoraBotIDSet.Size = new Size(40, 21);
            this.btnPandoraBotIDSet.TabIndex = 9;
            this.btnPandoraBotIDSet.Text = "set";
            this.btnPandoraBotIDSet.UseVisualStyleBackColor = true;
            this.btnPandoraBotIDSet.Click += new EventHandler(this.btnPandoraBotIDSet_Click);
            // 
            // cbPandoraEnabled
            // 
            this.cbPandoraEnabled.AutoSize = true;
            this.cbPandoraEnabled.Location = new Point(31, 24);
            this.cbPandoraEnabled.Name = "cbPandoraEnabled";
            this.cbPandoraEnabled.Size = new Size(121, 17);
            this.cbPandoraEnabled.TabIndex = 6;
            this.cbPandoraEnabled.Text = "Enable Pandora Bot";
            this.cbPandoraEnabled.UseVisualStyleBackColor = true;
            this.cbPandoraEnabled.CheckedChanged += new EventHandler(this.cbPandoraEnabled_CheckedChanged);
            // 
            // PandoraBotTab
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label18);
            this.Controls.Add(this.tbPandoraBotID);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.btnPandoraBotIDSet);
            this.Controls.Add(this.cbPandoraEnabled);
            this.Name = "PandoraBotTab";
            this.Size = new Size(706, 387);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
