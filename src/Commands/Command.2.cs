using libsecondlife;
using System.Xml.Serialization;

namespace RenriVex.Commands
{
    public class StopFwdCommand : Command
    {
        public StopFwdCommand(BotCore Bot)
        {
            Name = "stopfwd";
            Description = "stops the bot walking forwards.";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Only the forward flag is cleared. Flying and the other movement flags keep their
            // state.
            Bot.Self.Movement.AtPos = false;
            return "stopfwd";
        }
    }

	public class DetachCommand : Command
    {
        public DetachCommand(BotCore Bot)
        {
            Name = "detach";
            Description = "detaches an Item (Not Implemented)";
            Category = CommandCategory.Appearance;
            // With Show false the command is marked as not shown.
            Show = false;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            return "Todo";
        }
    }
}
