/*
 * Replies with either the description of one named command or the names of all shown commands,
 * both taken from the bot's Commands dictionary.
 */
namespace RenriVex.Commands
{
    public class HelpCommand : Command
    {
        public HelpCommand(BotCore Bot)
        {
            Name = "help";
            Description = "lists the commands, or shows how a command is used. \"usage: /help [command]\"";
            Category = CommandCategory.Info;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                Command command;
                // The key drops leading slashes and is lowercased, so "/help /Pay" and "/help pay"
                // find the same entry. An entry whose key is not lowercase is never found here.
                if (Bot.Commands.TryGetValue(args[1].TrimStart('/').ToLower(), out command))
                    Bot.CommandReply(comminf, "/" + command.Name + " - " + command.Description);
                else
                    Bot.CommandReply(comminf, "there is no command " + args[1] + ". use \"/help\" to see the commands.");
            }
            else
            {
                // Commands marked as not shown are left out of the list.
                string list = "commands:";
                foreach (Command command in Bot.Commands.Values)
                {
                    if (command.Show)
                        list += " /" + command.Name;
                }
                // Names are added in the dictionary's enumeration order, each as " /name", with
                // one line of usage hint after them.
                Bot.CommandReply(comminf, list + "\nuse \"/help command\" to see how a command is used.");
            }
            return "help";
        }
    }
}
