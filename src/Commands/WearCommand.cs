/*
 * Looks up a name in the current inventory folder and dresses the bot according to the item's
 * kind. Folders are worn as whole outfits, wearables go into their slot, and objects or
 * attachments are attached at the default point.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    /// <summary>
    /// Hidden from command listings; wears a folder, a piece of clothing or an object of the
    /// current inventory folder.
    /// </summary>
    public class WearCommand : Command
    {
        public WearCommand(BotCore Bot)
        {
            Name = "wear";
            Description = "wears the object/directory/clothing with the given name in the inventory. \"usage: /wear [name]\"";
            Category = CommandCategory.Appearance;
            Show = false;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // At least one element after args[0] is required; fewer gets the wrong-usage reply.
            if (args.Length < 2)
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
                return "wear";
            }
            string name = BotCore.combineCmdArg(args);
            InventoryBase item = FindInCurrentDirectory(name);
            // The folder test comes first. A null result from FindInCurrentDirectory fails every
            // is check and falls through to the not-found reply.
            if (item is InventoryFolder)
            {
                Bot.Appearance.WearOutfit(item.UUID, false);
            }
            else if (item is InventoryWearable)
            {
                // The wearable's UUID replaces whatever is in the slot indexed by its
                // WearableType, and SendAgentIsNowWearing then sends the updated set.
                Bot.Appearance.Wearables[(int)((InventoryWearable)item).WearableType] = item.UUID;
                Bot.Appearance.SendAgentIsNowWearing();
            }
            else if (item is InventoryObject || item is InventoryAttachment)
            {
                Bot.Appearance.Attach((InventoryItem)item, AttachmentPoint.Default);
            }
            else
            {
                Bot.CommandReply(comminf, "Could not find: " + name);
                return "wear";
            }
            Bot.CommandReply(comminf, "Wearing " + item.Name + ".");
            return "wear";
        }
    }
}
