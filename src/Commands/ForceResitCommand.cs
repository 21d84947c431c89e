/*
 * Chat command that flips the bot's force-resit flag and tells the requester which state it is in
 * now.
 */
namespace RenriVex.Commands
{
    public class ForceResitCommand : Command
    {
        public ForceResitCommand(BotCore Bot)
        {
            Name = "forceresit";
            Description = "toggles the resit function that is used for resitting the bot when its kicked off a chair (its on by default)";
            Category = CommandCategory.Status;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            Bot.forceresit = !Bot.forceresit;
            // The flag is read after the flip, so the reply reports the new state.
            if(Bot.forceresit)
                Bot.CommandReply(comminf, "force-resit is on now");
            else
                Bot.CommandReply(comminf, "force-resit is off now");
            return "forceresit toggled";
        }
    }
}
