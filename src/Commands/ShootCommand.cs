/*
 * Finds an avatar in the bot's current region whose name matches the command arguments, and calls
 * Movement.Shoot at that avatar's position.
 */
using System;
using libsecondlife;

namespace RenriVex.Commands
{
    public class ShootCommand : Command
    {
        public ShootCommand(BotCore Bot)
        {
            Name = "shoot";
            Description = "shoots on someone. usage: /shoot FIRSTNAME LASTNAME";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            foreach (Avatar av in Bot.AvatarList.Values)
            {
                // Names are compared case-insensitively against BotCore.combineCmdArg(args), and
                // only the first match is shot. With no match the command sends no reply.
                if (av.CurrentSim.Handle == Bot.Network.CurrentSim.Handle && av.Name.ToLower() == BotCore.combineCmdArg(args).ToLower())
                {
                    Bot.Self.Movement.Shoot(av.Position);
                    Bot.CommandReply(comminf, "Bang.");
                    break;
                }
            }
            return "stands up";
        }
    }
}
