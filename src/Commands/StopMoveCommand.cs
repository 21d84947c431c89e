/*
 * Stops walking forward and backward by clearing the AtPos and AtNeg flags on Bot.Self.Movement.
 */
namespace RenriVex.Commands
{
    public class StopMoveCommand : Command
    {
        public StopMoveCommand(BotCore Bot)
        {
            Name = "stopmove";
            Description = "stops the bot walking backwards/forwards.";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Each flag is cleared only if it is set, and no other movement flag is touched.
            if (this.Bot.Self.Movement.AtNeg)
            {
                this.Bot.Self.Movement.AtNeg = false;
            }
            if (this.Bot.Self.Movement.AtPos)
            {
                this.Bot.Self.Movement.AtPos = false;
            }
            return "stopmove";
        }
    }
}
