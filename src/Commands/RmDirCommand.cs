/*
 * Removes a folder from the bot's current inventory directory. It requests that directory's
 * contents, searches the locally stored contents for a folder with the given name, and then either
 * removes that folder or replies that it was not found.
 */
using System;
using System.Collections.Generic;
using libsecondlife.TestClient;
using libsecondlife;
namespace RenriVex.Commands
{
    public class RmDirCommand : Command
    {
        public RmDirCommand(BotCore Bot)
        {
            Name = "rmdir";
            Description = "removes a directory in the current directory. usage: /rmdir [directory]";
            Category = CommandCategory.Inventory;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                string FolderName = BotCore.combineCmdArg(args);

                InventoryFolder currentDir = (InventoryFolder)Bot.Inventory.Store[Bot.curDirectoryID];

                Bot.Inventory.RequestFolderContents(Bot.curDirectoryID, Bot.Self.AgentID, true, true, InventorySortOrder.FoldersByName);

                // The search reads the local inventory store, so it sees whatever contents the
                // store holds at this moment.
                List<InventoryBase> AllItems = Bot.Inventory.Store.GetContents(Bot.curDirectoryID);
                // LLUUID.Zero marks "not found" until a matching folder is recorded.
                LLUUID FolderUUID = LLUUID.Zero;

                foreach (InventoryBase Base in AllItems)
                {
                    // Names match ignoring case and surrounding spaces. A matching item is skipped
                    // unless it is a folder, and the first matching folder wins.
                    if (Base.Name.ToLower().Trim() == FolderName.ToLower().Trim())
                    {
                        if (Base is InventoryFolder)
                        {
                            FolderUUID = Base.UUID;
                            break;
                        }
                    }
                }

                if (FolderUUID == LLUUID.Zero)
                {
                    Bot.CommandReply(comminf, "Could not find directory: " + FolderName);
                }
                else
                {
                    Bot.Inventory.RemoveFolder(FolderUUID);
                }
            }
            else
            {
                Bot.CommandReply(comminf, "invalid use of parameters. please use \"/help " + this.Name + "\" to view the usage.");
            }

            return "dir remove";
        }
    }
}
