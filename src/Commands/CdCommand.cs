using System;
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex.Commands
{
    public class CdCommand : Command
    {
                
        public CdCommand(BotCore Bot)
        {
            Name = "cd";
            Description = "changes the current directory. usage: /cd [directory]";
            Category = Command.CommandCategory.Inventory;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                // A zero ID means no folder has been chosen yet, so navigation starts from the
                // inventory root.
                if (this.Bot.curDirectoryID == LLUUID.Zero)
                {
                    this.Bot.curDirectoryID = this.Bot.Inventory.Store.RootFolder.UUID;
                }
                string newdir = "";
                LLUUID newdirID = LLUUID.Zero;

                if (args[1].Equals(".."))
                {
                    // Going up drops the last path segment. For example, "/Objects/Old" becomes
                    // "/Objects", and "/Objects" becomes "", which is later stored as "/".
                    newdir = this.Bot.curDirectory.Substring(0, this.Bot.curDirectory.LastIndexOf("/"));

                }
                else if (args[1].StartsWith("/"))
                {
                    newdir += BotCore.combineCmdArg(args);
                }
                else
                {
                    if (!(this.Bot.curDirectory.Equals("/")))
                    {
                        newdir = this.Bot.curDirectory + "/";
                    }
                    newdir += BotCore.combineCmdArg(args);
                }
                if (args[1].Equals(".."))
                {
                    // The parent folder's ID comes from the local store entry of the current
                    // folder.
                    newdir = this.Bot.curDirectory.Substring(0, this.Bot.curDirectory.LastIndexOf("/"));
                    newdirID = this.Bot.Inventory.Store[this.Bot.curDirectoryID].ParentUUID;
                }
                else
                {
                    string folder = BotCore.combineCmdArg(args);
                    this.Bot.Inventory.RequestFolderContents(this.Bot.curDirectoryID, this.Bot.Self.AgentID, true, true, InventorySortOrder.SystemFoldersToTop);
                    newdir = this.Bot.curDirectory + "/" + folder;
                    // Only contents already in the local store are searched. The first folder
                    // whose name matches exactly, with case, is used.
                    List<InventoryBase> Inventory = this.Bot.Inventory.Store.GetContents(this.Bot.curDirectoryID);
                    foreach (InventoryBase InvItem in Inventory)
                    {
                        if ((InvItem is InventoryFolder && InvItem.Name == folder))
                        {
                            newdirID = InvItem.UUID;
                            break;

                        }
                    }
                }
                this.Bot.CommandReply(comminf, "Changing directory to: " + newdir);
                // A zero ID means no match was found, and the current directory stays as it was.
                if (newdirID == LLUUID.Zero)
                {
                    this.Bot.CommandReply(comminf, "Could not find directory: " + newdir);
                }
                else
                {
                    this.Bot.curDirectoryID = newdirID;
                    // This keeps the stored path starting with "/".
                    if (newdir.StartsWith("/"))
                    {
                        this.Bot.curDirectory = newdir;
                    }
                    else
                    {
                        this.Bot.curDirectory = "/" + newdir;
                    }
                }
            }
            else
            {
                this.Bot.CommandReply(comminf, "Usage: cd [directory]");
                this.Bot.CommandReply(comminf, "Example: cd /Notecards");
            }
            return "ls shown";
        }
    }
}
