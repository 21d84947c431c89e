/*
 * Handles name2key by passing a first and last name to the bot's people search with the Name2Key
 * action; any other argument count gets a usage error.
 */
using libsecondlife;
using libsecondlife.TestClient;
using System.Windows.Forms;

namespace RenriVex.Commands
{
    public class Name2KeyCommand : Command
    {
        public Name2KeyCommand(BotCore Bot)
        {
            Name = "name2key";
            Description = "gets the key of the last selected object. \"usage: /name2key [firstname] [lastname]\"";
            Category = CommandCategory.Find;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Exactly three parts are needed: the command word, the first name and the last name,
            // which are joined here with one space.
            if (args.Length == 3)
            {
                Bot.FindPeople((args[1] + " " + args[2]), PeopleFindAction.Name2Key, comminf, null);
            }
            else
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            return "nokey";
        }
    }
}
