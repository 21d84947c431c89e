/*
 * Two commands: one stops the bot walking forward by clearing a movement flag, the other looks up
 * a named item in the current inventory folder and asks the appearance manager to detach it.
 */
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
            // Only the AtPos flag is cleared; other movement flags keep their values.
            Bot.Self.Movement.AtPos = false;
            return "stopfwd";
        }
    }

	public class DetachCommand : Command
    {
        public DetachCommand(BotCore Bot)
        {
            Name = "detach";
            Description = "detaches an object with the given name in the inventory. \"usage: /detach [name]\"";
            Category = CommandCategory.Appearance;
            Show = false;
        }

        /// <summary>
        /// Needs at least one argument after the command; combineCmdArg builds the item name from
        /// args. Only an InventoryObject or InventoryAttachment is detached; a null result or any
        /// other item type falls through to the 'Could not find' reply.
        /// </summary>
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length < 2)
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
                return "detach";
            }
            string name = BotCore.combineCmdArg(args);
            InventoryBase item = FindInCurrentDirectory(name);
            if (item is InventoryObject || item is InventoryAttachment)
            {
                Bot.Appearance.Detach((InventoryItem)item);
                Bot.CommandReply(comminf, "Detaching " + item.Name + ".");
            }
            else
            {
                Bot.CommandReply(comminf, "Could not find: " + name);
            }
            return "detach";
        }
    }
}
