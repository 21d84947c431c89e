/*
 * Handles five chat commands for the bot: following someone, stopping that, touching the object
 * the sender last pointed at, reporting the L$ balance, and shouting to local chat. Each Execute
 * gets the sender's CommunicationInfo and the split arguments, acts through the shared Bot,
 * answers through Bot.CommandReply or ErrorReply, and returns a short status string. FollowCommand
 * and StopFollowCommand share the Bot.botfollow state. TouchHereCommand reads Bot.AgentsPointingAt
 * and Bot.SimPrims under their locks.
 */
using System;
using libsecondlife.Packets;

namespace RenriVex.Commands
{
    public class FollowCommand : Command
    {
        public FollowCommand(BotCore Bot)
        {
            Name = "follow";
            Description = "makes the bot follow someone, enter no name to let it follow yourself. \"usage: /follow [name]\"";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            string targetname = null;
            // One argument means the command word alone, so the sender is the target. Exactly
            // three are merged by BotCore.combineCmdArg. Any other count, two included, leaves
            // targetname null, and the sender gets the wrong-usage error.
            if (args.Length == 1)
            {
                targetname = comminf.fromname;
            }
            else if (args.Length == 3)
            {
                targetname = BotCore.combineCmdArg(args);
            }

            if (targetname != null)
            {
                // A false result from Bot.Follow is always reported as the target not being
                // nearby, whatever the cause.
                if (Bot.Follow(targetname))
                {
                    Bot.CommandReply(comminf, "Started following " + targetname + ".");
                }
                else
                {
                    Bot.CommandReply(comminf, "Couldnt find " + targetname + " nearby.");
                }
            }
            else
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            }
            // The same status string comes back on success, failure and wrong usage alike.
            return "follows";
        }
    }

    public class StopFollowCommand : Command
    {
        public StopFollowCommand(BotCore Bot)
        {
            Name = "stopfollow";
            Description = "makes the bot stop following.";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Both flags are cleared whether or not the bot was following, so the reply only
            // confirms that the command ran.
            Bot.botfollow.enabled = false;
            Bot.botfollow.available = false;
            Bot.CommandReply(comminf, "Command sent.");
            return "stop follow";
        }
    }

    public class TouchHereCommand : Command
    {
        public TouchHereCommand(BotCore Bot)
        {
            Name = "touchhere";
            Description = "makes the avatar touch the object you selected last, by rightclicking it.";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // AgentsPointingAt is locked first and SimPrims inside it, and both stay held during
            // the touch. Only prims of the current simulator are searched. If the sender has no
            // pointing entry, or its object is not found there, the loop ends with no reply to the
            // sender.
            lock (Bot.AgentsPointingAt)
            {
                foreach (AgentPointsAt curpoint in Bot.AgentsPointingAt)
                {
                    if (curpoint.Avatar == comminf.userkey)
                    {
                        lock (Bot.SimPrims)
                        {
                            if (Bot.SimPrims.ContainsKey(Bot.Network.CurrentSim))
                            {
                                foreach (libsecondlife.Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                                {

                                    if (prim.ID == curpoint.Object)
                                    {
                                        Bot.Self.Touch(prim.LocalID);
                                        // Returning here leaves the loops at the first matching
                                        // prim, so one object is touched at most.
                                        return "touchedhere";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "touchhere";
        }
    }

    public class BalanceCommand : Command
    {
        public BalanceCommand(BotCore Bot)
        {
            Name = "balance";
            Description = "shows the current L$ balance of the bot.";
            Category = Command.CommandCategory.Finances;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            Bot.CommandReply(comminf, "My balance is L$" + Bot.Self.Balance.ToString() + " .");
            return "balance";
        }
    }

    public class ShoutCommand : Command
    {
        public ShoutCommand(BotCore Bot)
        {
            Name = "shout";
            Description = "shout to local area";
            Category = Command.CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Substring(7) drops the first seven characters of the raw message, which is the
            // length of "/shout " with its space. For "/shout hello" that leaves "hello", said on
            // channel 0. Seven characters or fewer give the "no message" reply.
            if (comminf.message.Length > 7)
            {
                Bot.Self.Chat(comminf.message.Substring(7), 0, libsecondlife.ChatType.Shout);
            }
            else
            {
                Bot.CommandReply(comminf, "no message");
            }
            return "message sent";
        }
    }
}
