/*
 * Answers a script dialog that was relayed to the user. It looks up the pending dialog by its
 * numeric ID in the bot's DialogReplyDataList, matches the option text against that dialog's
 * buttons, and sends the dialog's object a reply packet with the button's index and label. The
 * list is locked for the whole lookup, send and removal.
 */
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex.Commands
{
    /// <summary>
    /// Answers a relayed script dialog: the reply ID and the option come from the relayed message.
    /// </summary>
    public class DialogReplyCommand : Command
    {
        public DialogReplyCommand(BotCore Bot)
        {
            Name = "dialogreply";
            Description = "answers a dialog relayed by /listen. \"usage: /dialogreply ID optionname\"";
            Category = CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            int id;
            // args[0] is the command word, so at least three words are needed: the ID and one or
            // more words of option text, which BotCore.combineString builds from index 2 on.
            if (args.Length < 3 || !int.TryParse(args[1], out id))
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
                return "dialogreply";
            }
            string option = BotCore.combineString(args, 2);
            lock (Bot.DialogReplyDataList)
            {
                foreach (DialogReplyData dialog in Bot.DialogReplyDataList)
                {
                    if (dialog.ID != id)
                        continue;
                    // Buttons are compared case-insensitively, so "yes" matches a button "Yes".
                    // The first match wins, and its position in Buttons becomes the ButtonIndex
                    // sent back.
                    int index = dialog.Buttons.FindIndex(delegate(string button) { return button.ToLower() == option.ToLower(); });
                    if (index < 0)
                    {
                        Bot.CommandReply(comminf, "the dialog " + id + " has no option " + option + ".");
                        return "dialogreply";
                    }
                    ScriptDialogReplyPacket reply = new ScriptDialogReplyPacket();
                    reply.AgentData.AgentID = Bot.Self.AgentID;
                    reply.AgentData.SessionID = Bot.Self.SessionID;
                    reply.Data.ObjectID = dialog.ObjectID;
                    reply.Data.ChatChannel = dialog.chatChan;
                    reply.Data.ButtonIndex = index;
                    reply.Data.ButtonLabel = Helpers.StringToField(dialog.Buttons[index]);
                    Bot.Network.SendPacket(reply);
                    // an answered dialog is closed, and its ID can be used again
                    Bot.DialogReplyDataList.Remove(dialog);
                    Bot.CommandReply(comminf, "answered dialog " + id + " with " + dialog.Buttons[index] + ".");
                    return "dialogreply";
                }
            }
            Bot.CommandReply(comminf, "there is no dialog " + id + ".");
            return "dialogreply";
        }
    }
}
