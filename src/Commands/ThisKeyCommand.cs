/*
 * Looks up the object recorded for the requesting avatar in the bot's shared pointing list and
 * replies with that object's key.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class ThisKeyCommand : Command
    {
        public ThisKeyCommand(BotCore Bot)
        {
            Name = "thiskey";
            Description = "gets the key of the last selected object. \"usage: /thiskey\"";
            Category = CommandCategory.Find;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            lock (Bot.AgentsPointingAt)
            {
                foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                {
                    // Only the first entry for this avatar is reported.
                    if (apa.Avatar == comminf.userkey)
                    {
                        Bot.CommandReply(comminf, "The key of the object you selected is: " + apa.Object.ToString());
                        return "thiskey";
                    }
                }
            }
            // With no matching entry, the user gets no reply and only the caller sees "nokey".
            return "nokey";
        }
    }
}
