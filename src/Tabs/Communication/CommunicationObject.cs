/*
 * Represents one conversation of the bot, which is local chat, a single instant message session,
 * or a group or multi-person session, together with the panel that shows it. Every constructor
 * ends in the four-argument one, which picks the panel from the type. Incoming text is formatted
 * into timestamped lines on panel.MessageTextBox, while Message sends outgoing text by the route
 * the type calls for.
 */
using System;
using libsecondlife;

namespace RenriVex.Tabs.Communication
{
    public class CommunicationObject
    {
        public BotCore Bot = null;
        public CommunicationMessagePanel panel = null;
        public CommunicationType type = CommunicationType.Chat;
        /// <summary>
        /// targetID is the avatar or group addressed. sessionID is handed to the IM panel and used
        /// when sending single instant messages.
        /// </summary>
        public LLUUID targetID, sessionID;
        public enum CommunicationType
        {
            Chat,
            SingleInstantMessage,
            GroupInstantMessage,
            MultiInstantMessage
        }
        
        public CommunicationObject(BotCore bot)
            : this(bot, CommunicationType.Chat, LLUUID.Zero, LLUUID.Zero)
        {
          
        }
        /// <summary>
        /// Group chats carry the group's UUID as targetID and a zero session.
        /// </summary>
        public CommunicationObject(BotCore bot, LLUUID group) : this(bot, CommunicationType.GroupInstantMessage, group, LLUUID.Zero)
        {
            
        }
        public CommunicationObject(BotCore bot, LLUUID avatarID, LLUUID SessionID) : this(bot, CommunicationType.SingleInstantMessage, avatarID, SessionID)
        {
            
        }
        public CommunicationObject(BotCore bot, CommunicationType commtype, LLUUID ID, LLUUID Session)
        {
            sessionID = Session;
            targetID = ID;
            type = commtype;
            Bot = bot;
            // Single sessions get an IM panel built with false, and group and multi sessions one
            // built with true; both receive the session ID.
            switch (type)
            {
                case CommunicationType.Chat:
                    panel = new CommunicationChatPanel();
                    break;
                case CommunicationType.SingleInstantMessage:
                    panel = new CommunicationIMPanel(false, sessionID);
                    break;
                case CommunicationType.GroupInstantMessage:
                case CommunicationType.MultiInstantMessage:
                    panel = new CommunicationIMPanel(true, sessionID);
                    break;
            }
            
        }
        public void IncomingLocalChat(string sender, string action, string message)
        {
            bool put2bottom = false;
            // If the caret sits at the end before the new line is added, the view follows the
            // newest text. Otherwise the caret is put back where it was, so a reader scrolled up
            // keeps their place.
            int loc = panel.MessageTextBox.SelectionStart;
            if (loc == panel.MessageTextBox.Text.Length)
            {
                put2bottom = true;
            }
            // Only the first three characters are removed, keeping the space. So "/me waves"
            // becomes " waves" right after the sender and action, while "hi" becomes ": hi".
            if (message.StartsWith("/me "))
            {
                message = message.Remove(0,3);
            }
            else
            {
                message = ": " + message;
            }
            DateTime timeNow = DateTime.Now;
            // The timestamp has the form [hour:minute.second], with each part passed through
            // frmSLBOT.twozeros.
            string datetime = "[" + frmSLBOT.twozeros(timeNow.Hour) + ":" + frmSLBOT.twozeros(timeNow.Minute) + "." + frmSLBOT.twozeros(timeNow.Second) + "]";

            panel.MessageTextBox.AppendText(datetime + " " + sender + " " + action + message + "\r\n");
            if (put2bottom)
            {
                // The selection starts beyond the last character, so ScrollToCaret scrolls to the
                // bottom of the text.
                panel.MessageTextBox.Select((panel.MessageTextBox.Text.Length+ 1),2);
                panel.MessageTextBox.ScrollToCaret();
            }
            else
            {
                panel.MessageTextBox.SelectionStart = loc;
                panel.MessageTextBox.ScrollToCaret();
            }
        }

        /// <summary>
        /// Uses the same formatting and scrolling as IncomingLocalChat, but without the action text
        /// between sender and message.
        /// </summary>
        public void IncomingMessage(string sender, string message)
        {
            bool put2bottom = false;
            int loc = panel.MessageTextBox.SelectionStart;
            if (loc == panel.MessageTextBox.Text.Length)
            {
                put2bottom = true;
            }
            if (message.StartsWith("/me "))
            {
                message = message.Remove(0, 3);
            }
            else
            {
                message = ": " + message;
            }
            DateTime timeNow = DateTime.Now;
            string datetime = "[" + frmSLBOT.twozeros(timeNow.Hour) + ":" + frmSLBOT.twozeros(timeNow.Minute) + "." + frmSLBOT.twozeros(timeNow.Second) + "]";

            panel.MessageTextBox.AppendText(datetime + " " + sender + message + "\r\n");
            if (put2bottom)
            {
                panel.MessageTextBox.Select((panel.MessageTextBox.Text.Length + 1), 2);
                panel.MessageTextBox.ScrollToCaret();
            }
            else
            {
                panel.MessageTextBox.SelectionStart = loc;
                panel.MessageTextBox.ScrollToCaret();
            }
        }
        /// <summary>
        /// Shortcut for sending on channel 0 with ChatType.Normal.
        /// </summary>
        public void Message(string message){
            Message(message,0, ChatType.Normal);
        }

        public void Message(string message, int channel, ChatType chattype)
        {
            // Local chat is only sent; nothing is written to the panel here.
            if (type == CommunicationType.Chat)
            {
                Bot.Self.Chat(message, channel, chattype);
                return;
            }
            if (type == CommunicationType.SingleInstantMessage)
            {
                DateTime timeNow = DateTime.Now;
                string datetime = "[" + frmSLBOT.twozeros(timeNow.Hour) + ":" + frmSLBOT.twozeros(timeNow.Minute) + "." + frmSLBOT.twozeros(timeNow.Second) + "]";
                bool put2bottom = false;
                // Timestamp and caret position are taken before sending. The unmodified message,
                // including any "/me ", is what goes out, and only the echoed copy is reformatted.
                int loc = panel.MessageTextBox.SelectionStart;
                if (loc == panel.MessageTextBox.Text.Length)
                {
                    put2bottom = true;
                }
                Bot.Self.InstantMessage(targetID, message, sessionID);
                if (message.StartsWith("/me "))
                {
                    message = message.Remove(0,3);
                }
                else
                {
                    message = ": " + message;
                }
                // The echo uses the bot's own name as the sender.
                panel.MessageTextBox.AppendText(datetime + " " + Bot.Self.Name + message + "\r\n");
                if (put2bottom)
                {
                    panel.MessageTextBox.Select((panel.MessageTextBox.Text.Length + 1), 2);
                    panel.MessageTextBox.ScrollToCaret();
                }
                else
                {
                    panel.MessageTextBox.SelectionStart = loc;
                    panel.MessageTextBox.ScrollToCaret();
                }
                return;
            }
            if (type == CommunicationType.GroupInstantMessage)
            {
                // Group messages go to the group UUID in targetID and are not echoed to the panel.
                Bot.Self.InstantMessageGroup(targetID, message);
                return;
            }
            if (type == CommunicationType.MultiInstantMessage)
            {

            }
        }

    }
}
