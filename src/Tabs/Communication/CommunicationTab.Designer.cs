namespace RenriVex.Tabs.Communication
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using libsecondlife;

    partial class CommunicationTab
    {
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStrip1;
        private TextBox tbChatInput;
        private Panel panel1;
        private Button btnSendChat;
        private SplitContainer splitContainer1;
        private ToolStripButton tsbFriends;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbLocalChat;
        private ToolStripSeparator toolStripSeparator2;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CommunicationTab));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbFriends = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbLocalChat = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSendChat = new System.Windows.Forms.Button();
            this.tbChatInput = new System.Windows.Forms.TextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.toolStripContainer1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(577, 452);
            this.splitContainer1.SplitterDistance = 372;
            this.splitContainer1.TabIndex = 0;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(577, 347);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(577, 372);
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
            this.tsbFriends,
            this.toolStripSeparator1,
            this.tsbLocalChat,
            this.toolStripSeparator2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(577, 25);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 0;
            // 
            // tsbFriends
            // 
            this.tsbFriends.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbFriends.Image = ((System.Drawing.Image)(resources.GetObject("tsbFriends.Image")));
            this.tsbFriends.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFriends.Name = "tsbFriends";
            this.tsbFriends.Size = new System.Drawing.Size(46, 22);
            this.tsbFriends.Text = "Friends";
            this.tsbFriends.Click += new System.EventHandler(delegate(object sender, System.EventArgs e) { SetCurrentPanel(this.CommunicationFriendsObject); });
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbLocalChat
            // 
            this.tsbLocalChat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbLocalChat.Image = ((System.Drawing.Image)(resources.GetObject("tsbLocalChat.Image")));
            this.tsbLocalChat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLocalChat.Name = "tsbLocalChat";
            this.tsbLocalChat.Size = new System.Drawing.Size(35, 22);
            this.tsbLocalChat.Text = "Local";
            this.tsbLocalChat.Click += new System.EventHandler(delegate(object sender, System.EventArgs e) { SetCurrentPanel(this.LocalChat.panel); });
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSendChat);
            this.panel1.Controls.Add(this.tbChatInput);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(577, 76);
            this.panel1.TabIndex = 0;
            // 
            // btnSendChat
            // 
            this.btnSendChat.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSendChat.Location = new System.Drawing.Point(502, 20);
            this.btnSendChat.Name = "btnSendChat";
            this.btnSendChat.Size = new System.Drawing.Size(75, 56);
            this.btnSendChat.TabIndex = 1;
            this.btnSendChat.Text = "Send";
            this.btnSendChat.UseVisualStyleBackColor = true;
            this.btnSendChat.Click += new System.EventHandler(this.btnSendChat_Click);
            // 
            // tbChatInput
            // 
            this.tbChatInput.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbChatInput.Location = new System.Drawing.Point(0, 0);
            this.tbChatInput.Name = "tbChatInput";
            this.tbChatInput.Size = new System.Drawing.Size(577, 20);
            this.tbChatInput.TabIndex = 0;
            this.tbChatInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChatInput_KeyPress);
            // 
            // CommunicationTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "CommunicationTab";
            this.Size = new System.Drawing.Size(577, 452);
            this.Load += new System.EventHandler(this.CommunicationTab_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
