/*
 * Turns the bot by a relative angle: the parsed degrees are added to Bot.BotRotation, the sum is
 * passed through Bot.makevalidangle, and Bot.UpdateRotation pushes the new heading.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class RotCommand : Command
    {
        public RotCommand(BotCore Bot)
        {
            Name = "rot";
            Description = "makes the bot rotate. \"usage: /rot [degrees]\"";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Exactly one value after args[0] is accepted. "/rot" alone, or with two numbers, gets
            // the wrong-usage reply instead.
            if (args.Length == 2)
            {
                double rot = 0.0f;
                if (double.TryParse(args[1], out rot))
                {
                    Bot.BotRotation = Bot.makevalidangle(Bot.BotRotation + rot);
                    Bot.UpdateRotation();
                }
                else
                {
                    Bot.CommandReply(comminf, "The value is invalid");
                }
            }
            else
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            }
            return "rot";
        }
    }
}
