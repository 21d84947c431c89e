/*
 * Instant-message panel built on the shared message panel. It adds a close button docked at the
 * right of the top split area, and clicking it raises OnClose with the panel's session ID. For a
 * conversation that is not multi-party, the second pane of the inner split is collapsed, leaving
 * only the message area.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using libsecondlife.Packets;
using libsecondlife;

namespace RenriVex
{
    public class CommunicationIMPanel : CommunicationMessagePanel
    {
        private Button btnClose;
        private IContainer components = null;
        public LLUUID SessionID = null;

        public CommunicationIMPanel(bool MultiConvo, LLUUID session)
        {
            SessionID = session;
            InitializeComponent();

            if (!MultiConvo)
                splitContainer2.Panel2Collapsed = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public delegate void Close(LLUUID Session);

        public event Close OnClose;

        #region Component Designer generated code

        /// <summary>
        /// With no subscriber to OnClose, a click does nothing. A subscriber receives the session
        /// this panel was built for.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (OnClose != null)
            {
                OnClose(SessionID);
            }
        }

        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnClose);
            this.splitContainer1.Size = new System.Drawing.Size(963, 580);
            this.splitContainer1.SplitterDistance = 63;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Size = new System.Drawing.Size(963, 513);
            this.splitContainer2.SplitterDistance = 719;
            // 
            // txtMessage
            // 
            this.MessageTextBox.Size = new System.Drawing.Size(719, 513);
            // 
            // btnClose
            // 
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.Location = new System.Drawing.Point(850, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(113, 63);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // CommunicationIMPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "CommunicationIMPanel";
            this.Size = new System.Drawing.Size(963, 580);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
