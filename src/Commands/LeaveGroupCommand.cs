/*
 * Handles leavegroup by passing the group name typed after the command to the bot's group lookup
 * with the Leave action, or replies with usage text.
 */
using System.Collections.Generic;
using libsecondlife;
using libsecondlife.TestClient;

namespace RenriVex.Commands
{
    public class LeaveGroupCommand : Command
    {
        public LeaveGroupCommand(BotCore Bot)
        {
            Name = "leavegroup";
            Description = "makes you leave a group. usage: /leavegroup groupname";
            Category = CommandCategory.Group;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                // Takes the name from the raw message, not from args, so spaces inside it survive:
                // removing args[0].Length + 1 characters drops the command word and one space, so
                // 'leavegroup My Group' keeps 'My Group'.
                Bot.FindGroupNameAction(comminf.message.Remove(0, args[0].Length + 1), GroupFindAction.Leave);
            }
            else
            {
                Bot.CommandReply(comminf, "wrong usage. use it like: \"/leavegroup groupname\"");
            }
            return "sitafter";
        }
    }
}
