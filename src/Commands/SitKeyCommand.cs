/*
 * Makes the bot sit on the object whose UUID is given as the first argument, using Bot.AvSit with
 * a zero offset.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class SitKeyCommand : Command
    {
        public SitKeyCommand(BotCore Bot)
        {
            Name = "sitkey";
            Description = "Sits on a object with the key you entered. usage: /sitkey [KEY]";
            Category = Command.CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                // Without an argument nothing is done and no usage text is sent.
                Bot.AvSit(new LLUUID(args[1]), LLVector3.Zero);
            }
            return "sits on key";
        }
    }
}
