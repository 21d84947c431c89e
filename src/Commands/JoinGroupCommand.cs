/*
 * Starts joining a group by passing the group name to Bot.FindGroupNameAction with
 * GroupFindAction.Join.
 */
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex.Commands
{
    public class JoinGroupCommand : Command
    {
        public JoinGroupCommand(BotCore Bot)
        {
            Name = "joingroup";
            Description = "makes you join a group. usage: /joingroup groupname";
            Category = Command.CommandCategory.Group;
        }
        
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                // The name is the raw message minus args[0] and the one character after it, so a
                // name with spaces stays whole: with args[0] "/joingroup", "/joingroup My Group"
                // gives "My Group".
                this.Bot.FindGroupNameAction(comminf.message.Remove(0,args[0].Length+1),GroupFindAction.Join);
            }
            else
            {
               this.Bot.CommandReply(comminf, "wrong usage. use it like: \"/joingroup groupname\"");
            }
            return "sitafter";
        }
    }
}
