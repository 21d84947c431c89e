/*
 * Chat command that makes the bot walk backwards by setting its backward movement flag.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class BwdCommand : Command
    {
        public BwdCommand(BotCore Bot)
        {
            Name = "bwd";
            Description = "makes the bot walk backwards.";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // The forward flag is cleared first, so forward and backward are never both set.
            if (Bot.Self.Movement.AtPos)
            {
                Bot.Self.Movement.AtPos = false;
            }
            Bot.Self.Movement.AtNeg = true;
            return "bwd";
        }
    }
}
