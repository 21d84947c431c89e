/*
 * Answers the version command by sending a fixed text to the sender.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class VersionCommand : Command
    {
                
        public VersionCommand(BotCore Bot)
        {
            Name = "version";
            Description = "shows the current version";
            Category = Command.CommandCategory.Info;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // The version number is written into this text, so it has to be changed here by hand.
            this.Bot.CommandReply(comminf, "im running on version 0.705");
            return "version";
        }
    }
}
