/*
 * Small dialog for entering a new owner name for all bots, prefilled with Program.owner. The text
 * box is public so its value can be read once the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace RenriVex
{
    public class frmInputbox : Form
    {
        private Button btnChange;
        private Button btnCancel;
        private Label lblTBDesc;
        public TextBox tbBotOwnerChange;
        private System.ComponentModel.IContainer components = null;

        public frmInputbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load replaces the designer's English texts with LanguageStrings, so label wording is
        /// changed there.
        /// </summary>
        private void frmInputbox_Load(object sender, EventArgs e)
        {
            tbBotOwnerChange.Text = Program.owner;
            this.Text = LanguageStrings.ChangeOwnerAllBots;
            lblTBDesc.Text = LanguageStrings.EnterFullNameOwnerHere;
            btnCancel.Text = LanguageStrings.Cancel;
            btnChange.Text = LanguageStrings.Change;
        }

        /// <summary>
        /// Enter clicks Change, whose DialogResult of OK closes the dialog as accepted; Escape maps
        /// to Cancel through CancelButton.
        /// </summary>
        private void tbBotOwnerChange_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                btnChange.PerformClick();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmInputbox));
            this.btnChange = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tbBotOwnerChange = new System.Windows.Forms.TextBox();
            this.lblTBDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnChange
            // 
            this.btnChange.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnChange.Location = new System.Drawing.Point(240, 70);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(73, 25);
            this.btnChange.TabIndex = 0;
            this.btnChange.Text = "change";
            this.btnChange.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(161, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(73, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tbBotOwnerChange
            // 
            this.tbBotOwnerChange.Location = new System.Drawing.Point(19, 31);
            this.tbBotOwnerChange.Name = "tbBotOwnerChange";
            this.tbBotOwnerChange.Size = new System.Drawing.Size(293, 20);
            this.tbBotOwnerChange.TabIndex = 0;
            this.tbBotOwnerChange.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbBotOwnerChange_KeyPress);
            // 
            // lblTBDesc
            // 
            this.lblTBDesc.AutoSize = true;
            this.lblTBDesc.Location = new System.Drawing.Point(16, 15);
            this.lblTBDesc.Name = "lblTBDesc";
            this.lblTBDesc.Size = new System.Drawing.Size(271, 13);
            this.lblTBDesc.TabIndex = 2;
            this.lblTBDesc.Text = "Please enter the full secondlife name of the Owner here:";
            // 
            // frmInputbox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(325, 107);
            this.Controls.Add(this.lblTBDesc);
            this.Controls.Add(this.tbBotOwnerChange);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnChange);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInputbox";
            this.Text = "Change Owner of all Bots";
            this.Load += new System.EventHandler(this.frmInputbox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
