/*
 * Makes the bot sit on the object the sender last pointed at, taken from the sender's entry in
 * Bot.AgentsPointingAt and passed to Bot.AvSit with a zero offset.
 */
using System;
using libsecondlife;

namespace RenriVex.Commands
{
    public class SitHereCommand : Command
    {
        public SitHereCommand(BotCore Bot)
        {
            Name = "sithere";
            Description = "makes the avatar sit on the object you selected last, by rightclicking it.";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            lock (Bot.AgentsPointingAt)
            {
                foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                {
                    // Only the first entry for the sender is used, and without one nothing happens
                    // and no reply is sent.
                    if (apa.Avatar == comminf.userkey)
                    {
                        Bot.AvSit(apa.Object, LLVector3.Zero);
                        return "sitshere";
                    }
                }
            }
            return "sithere";
        }
    }
}
