/*
 * Extends the base conversation panel for local chat. It adds a channel box and a chat-type list
 * to the top bar and collapses the participant pane. Callers read the user's choices back through
 * GetChannel and GetChatType.
 */
using System.Windows.Forms;
using libsecondlife;

namespace RenriVex
{
    /// <summary>
    /// The local chat log, with the channel and the whisper/say/shout choice for what is sent.
    /// </summary>
    public class CommunicationChatPanel : CommunicationMessagePanel
    {
        private Label lblChannel;
        private NumericUpDown nudChannel;
        private ComboBox cbChatType;

        public CommunicationChatPanel()
        {
            this.lblChannel = new Label();
            this.nudChannel = new NumericUpDown();
            this.cbChatType = new ComboBox();
            // 
            // lblChannel
            // 
            this.lblChannel.AutoSize = true;
            this.lblChannel.Location = new System.Drawing.Point(3, 5);
            this.lblChannel.Text = LanguageStrings.Channel;
            // 
            // nudChannel
            // 
            this.nudChannel.Location = new System.Drawing.Point(60, 2);
            this.nudChannel.Size = new System.Drawing.Size(80, 20);
            // The box spans the whole int range, so negative channels can be entered, and
            // GetChannel can cast the decimal Value back to int without overflow.
            this.nudChannel.Minimum = int.MinValue;
            this.nudChannel.Maximum = int.MaxValue;
            // 
            // cbChatType
            // 
            this.cbChatType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbChatType.Location = new System.Drawing.Point(150, 2);
            this.cbChatType.Size = new System.Drawing.Size(100, 21);
            // The items are the ChatType values themselves, not text, so GetChatType can cast
            // SelectedItem straight back. DropDownList stops typed values, and Normal is selected
            // from the start.
            this.cbChatType.Items.AddRange(new object[] { ChatType.Whisper, ChatType.Normal, ChatType.Shout });
            this.cbChatType.SelectedItem = ChatType.Normal;

            this.splitContainer1.Panel1.Controls.Add(this.lblChannel);
            this.splitContainer1.Panel1.Controls.Add(this.nudChannel);
            this.splitContainer1.Panel1.Controls.Add(this.cbChatType);
            // Local chat has no participant list, so the side pane is hidden and the log takes its
            // space.
            this.splitContainer2.Panel2Collapsed = true;
        }

        public int GetChannel()
        {
            return (int)nudChannel.Value;
        }

        public ChatType GetChatType()
        {
            return (ChatType)cbChatType.SelectedItem;
        }
    }
}
