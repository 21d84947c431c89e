/*
 * Shows and edits the text of one loaded script at a time, and keeps a View menu of all loaded
 * scripts. The menu items only raise events that carry the current script's name or text.
 * ScriptSystem does the work and reports back through FinishLoading or FinishUnloading, which
 * update the shown text and the list. loadedText holds the text as last loaded, so
 * CheckSaveProgress can tell whether edits are pending.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GhettoScript
{
    /// <summary>
    /// Shows the text of one loaded script. The menu only raises events; ScriptSystem does the
    /// loading and calls FinishLoading or FinishUnloading when it is done.
    /// </summary>
    public class ScriptEditor : Form
    {
        public event OnScriptOpenDelegate OnScriptOpen;
        public event OnScriptReplaceDelegate OnScriptReplace;
        public event OnScriptLoadDelegate OnScriptUnload;
        public event OnScriptLoadDelegate OnScriptSelect;

        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuScript;
        private ToolStripMenuItem mnuOpen;
        public ToolStripMenuItem mnuApply;
        public ToolStripMenuItem mnuUnload;
        public ToolStripMenuItem mnuView;
        public TextBox tbScript;

        private List<string> loadedScripts = new List<string>();
        // The script shown (its file path), null when none is.
        private string currentScript;
        // The text box contents as last loaded or applied.
        private string loadedText;

        public ScriptEditor()
        {
            InitializeComponent();
            // loadedText starts equal to the empty box, so a new editor has no pending edits.
            loadedText = tbScript.Text;
        }

        /// <summary>
        /// With edits not yet applied, asks whether to drop them; true only when the user keeps
        /// editing.
        /// </summary>
        public bool CheckSaveProgress()
        {
            // Unchanged text needs no question. Answering No keeps the edits and returns true,
            // while Yes restores the last loaded text and returns false.
            if (tbScript.Text == loadedText)
                return false;
            if (MessageBox.Show(this, "Drop the edits not yet applied?", "Script editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return true;
            tbScript.Text = loadedText;
            return false;
        }

        public void FinishLoading(string name, string text)
        {
            // A name already in the list is not added twice, so loading a script again only
            // refreshes its text.
            if (!loadedScripts.Contains(name))
                loadedScripts.Add(name);
            currentScript = name;
            this.Text = "Script editor - " + name;
            // Bare "\n" and "\r\n" both end up as "\r\n", which the multiline box needs to break
            // lines. Replacing "\r\n" first keeps it from becoming "\r\r\n".
            tbScript.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            loadedText = tbScript.Text;
        }

        public void FinishUnloading(string name)
        {
            loadedScripts.Remove(name);
            // The box is emptied only when the unloaded script is the one shown. The View menu is
            // rebuilt either way.
            if (name == currentScript)
            {
                currentScript = null;
                this.Text = "Script editor";
                tbScript.Text = "";
                loadedText = tbScript.Text;
            }
            UpdateViewMenu();
        }

        /// <summary>
        /// The View menu lists the loaded scripts; picking one asks for it to be shown.
        /// </summary>
        public void UpdateViewMenu()
        {
            // The menu is rebuilt from scratch, so unloaded scripts drop out. Each item's text is
            // the script name, which mnuViewItem_Click passes on.
            mnuView.DropDownItems.Clear();
            foreach (string name in loadedScripts)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(name);
                item.Click += new EventHandler(mnuViewItem_Click);
                mnuView.DropDownItems.Add(item);
            }
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            if (OnScriptOpen != null)
                OnScriptOpen();
        }

        private void mnuApply_Click(object sender, EventArgs e)
        {
            // Nothing is raised when no script is shown or nothing is subscribed. The text goes as
            // typed, and loadedText is not changed here.
            if (currentScript != null && OnScriptReplace != null)
                OnScriptReplace(currentScript, tbScript.Text);
        }

        private void mnuUnload_Click(object sender, EventArgs e)
        {
            if (currentScript != null && OnScriptUnload != null)
                OnScriptUnload(currentScript);
        }

        private void mnuViewItem_Click(object sender, EventArgs e)
        {
            if (OnScriptSelect != null)
                OnScriptSelect(((ToolStripMenuItem)sender).Text);
        }

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.mnuScript = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuApply = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuUnload = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.tbScript = new System.Windows.Forms.TextBox();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuScript,
            this.mnuView});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(560, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // mnuScript
            // 
            this.mnuScript.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOpen,
            this.mnuApply,
            this.mnuUnload});
            this.mnuScript.Name = "mnuScript";
            this.mnuScript.Text = "Script";
            // 
            // mnuOpen
            // 
            this.mnuOpen.Name = "mnuOpen";
            this.mnuOpen.Text = "Open...";
            this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
            // 
            // mnuApply
            // 
            this.mnuApply.Name = "mnuApply";
            this.mnuApply.Text = "Apply";
            this.mnuApply.Click += new System.EventHandler(this.mnuApply_Click);
            // 
            // mnuUnload
            // 
            this.mnuUnload.Name = "mnuUnload";
            this.mnuUnload.Text = "Unload";
            this.mnuUnload.Click += new System.EventHandler(this.mnuUnload_Click);
            // 
            // mnuView
            // 
            this.mnuView.Name = "mnuView";
            this.mnuView.Text = "View";
            // 
            // tbScript
            // 
            this.tbScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbScript.Multiline = true;
            this.tbScript.Name = "tbScript";
            this.tbScript.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbScript.TabIndex = 1;
            this.tbScript.WordWrap = false;
            // 
            // ScriptEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 400);
            this.Controls.Add(this.tbScript);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "ScriptEditor";
            this.Text = "Script editor";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
