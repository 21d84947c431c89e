/*
 * Four commands that each act on a resident named by first and last name. None acts on its own:
 * each checks its word count and hands the full name, a PeopleFindAction and any extra words to
 * Bot.FindPeople. A wrong count gets the wrong-usage reply instead.
 */
namespace RenriVex.Commands
{
    public class CloneCommand : Command
    {
        public CloneCommand(BotCore Bot)
        {
            Name = "clone";
            Description = "makes the bot look like someone, when that person allows it (or at once with force). \"usage: /clone [firstname] [lastname] [force]\"";
            Category = CommandCategory.Appearance;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Three words give the name only, and four add a flag. The flag is lowercased and
            // passed as the only parameter; without it an empty string is passed, so the array
            // always has one element. Example: "/clone First Last FORCE" passes { "force" }.
            if (args.Length == 3 || args.Length == 4)
                Bot.FindPeople(args[1] + " " + args[2], PeopleFindAction.Clone, comminf, new string[] { args.Length == 4 ? args[3].ToLower() : "" });
            else
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            return "Clone";
        }
    }

    public class RepeatAnimsCommand : Command
    {
        public RepeatAnimsCommand(BotCore Bot)
        {
            Name = "repeatanims";
            Description = "makes the bot play the animations someone plays, until /stoprepeatanims. \"usage: /repeatanims [firstname] [lastname]\"";
            Category = CommandCategory.Animation;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Exactly three words are needed. No parameters are used, so null is passed.
            if (args.Length == 3)
                Bot.FindPeople(args[1] + " " + args[2], PeopleFindAction.RepeatAnims, comminf, null);
            else
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            return "repeatanims";
        }
    }

    public class TeleportCommand : Command
    {
        public TeleportCommand(BotCore Bot)
        {
            Name = "teleport";
            Description = "sends someone a teleport to the bot's location. \"usage: /teleport [firstname] [lastname]\"";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Exactly three words are needed, and null is passed for the parameters, as for
            // repeatanims.
            if (args.Length == 3)
                Bot.FindPeople(args[1] + " " + args[2], PeopleFindAction.Teleport, comminf, null);
            else
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            return "teleported";
        }
    }

    public class PayCommand : Command
    {
        public PayCommand(BotCore Bot)
        {
            Name = "pay";
            Description = "pays someone. \"usage: /pay [firstname] [lastname] [amount]\"";
            Category = CommandCategory.Finances;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            int amount;
            // The amount must parse as a positive int, so "0", "-5" or "ten" get the wrong-usage
            // reply. The typed text is passed on, not the parsed number: "/pay First Last 50"
            // passes { "50" }.
            if (args.Length == 4 && int.TryParse(args[3], out amount) && amount > 0)
                Bot.FindPeople(args[1] + " " + args[2], PeopleFindAction.Pay, comminf, new string[] { args[3] });
            else
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            return "pay";
        }
    }
}
