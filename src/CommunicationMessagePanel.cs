/*
 * Builds the shared layout of conversation panels from two nested split containers. Subclasses add
 * their own controls to the protected containers. The message log is read-only, so only code
 * writes text to it.
 */
using System.Windows.Forms;

namespace RenriVex
{
    /// <summary>
    /// Base panel of a conversation: a bar on top (splitContainer1.Panel1), the message log
    /// (splitContainer2.Panel1) and a side pane for the participants (splitContainer2.Panel2).
    /// </summary>
    public class CommunicationMessagePanel : UserControl
    {
        protected SplitContainer splitContainer1;
        protected SplitContainer splitContainer2;
        public TextBox MessageTextBox;

        public CommunicationMessagePanel()
        {
            this.splitContainer1 = new SplitContainer();
            this.splitContainer2 = new SplitContainer();
            this.MessageTextBox = new TextBox();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            // Layout is suspended on both containers and the panel while they are set up, and
            // resumed at the end.
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            // Horizontal orientation puts Panel1 above Panel2, so Panel1 is the top bar.
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // Panel1 is fixed, so the top bar keeps its 25 pixels when the panel is resized, and
            // only the lower part grows.
            this.splitContainer1.SplitterDistance = 25;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Panel1.Controls.Add(this.MessageTextBox);
            // 
            // MessageTextBox
            // 
            this.MessageTextBox.Dock = DockStyle.Fill;
            this.MessageTextBox.Multiline = true;
            this.MessageTextBox.ReadOnly = true;
            this.MessageTextBox.ScrollBars = ScrollBars.Vertical;
            // 
            // CommunicationMessagePanel
            // 
            this.Dock = DockStyle.Fill;
            this.Controls.Add(this.splitContainer1);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
