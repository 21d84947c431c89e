/*
 * Handles the cd command, which changes the bot's current inventory folder, held as a path in
 * Bot.curDirectory and a folder UUID in Bot.curDirectoryID. The path text and the folder UUID are
 * worked out separately: the text from the current path and the argument, the UUID from the local
 * inventory store. Both fields are updated together, and only when a folder UUID was found.
 */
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
            // args[0] holds the command word, so at least one more argument is needed.
            if (args.Length > 1)
            {
                // A Zero UUID means no folder has been chosen yet, so the root folder becomes the
                // base for relative paths and for "..".
                if (this.Bot.curDirectoryID == LLUUID.Zero)
                {
                    this.Bot.curDirectoryID = this.Bot.Inventory.Store.RootFolder.UUID;
                }
                string newdir = "";
                LLUUID newdirID = LLUUID.Zero;

                if (args[1].Equals(".."))
                {
                    // Drops the last "/name" from the current path: "/Objects/Hats" becomes
                    // "/Objects", and "/Objects" becomes an empty string that is turned into "/"
                    // below.
                    newdir = this.Bot.curDirectory.Substring(0, this.Bot.curDirectory.LastIndexOf("/"));

                }
                else if (args[1].StartsWith("/"))
                {
                    newdir += BotCore.combineCmdArg(args);
                }
                else
                {
                    // At the root the separator is left out to avoid "//": "/" plus "Hats" gives
                    // "Hats", which is prefixed later, while "/Objects" plus "Hats" gives
                    // "/Objects/Hats".
                    if (!(this.Bot.curDirectory.Equals("/")))
                    {
                        newdir = this.Bot.curDirectory + "/";
                    }
                    newdir += BotCore.combineCmdArg(args);
                }
                if (args[1].Equals(".."))
                {
                    newdir = this.Bot.curDirectory.Substring(0, this.Bot.curDirectory.LastIndexOf("/"));
                    // The parent UUID comes from the current folder's entry in the local store,
                    // not from the path text.
                    newdirID = this.Bot.Inventory.Store[this.Bot.curDirectoryID].ParentUUID;
                }
                else
                {
                    // An absolute path is looked up from the root folder, a relative one from the
                    // current folder, a folder name at a time. Only contents already in the local
                    // store are searched. The first folder whose name matches exactly, with case,
                    // is used.
                    newdirID = args[1].StartsWith("/") ? this.Bot.Inventory.Store.RootFolder.UUID : this.Bot.curDirectoryID;
                    // Empty entries are dropped, so a leading or doubled slash yields no empty
                    // folder name.
                    foreach (string folder in BotCore.combineCmdArg(args).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        LLUUID parentID = newdirID;
                        // Cleared before each search, so a folder name with no match leaves it
                        // Zero.
                        newdirID = LLUUID.Zero;
                        this.Bot.Inventory.RequestFolderContents(parentID, this.Bot.Self.AgentID, true, true, InventorySortOrder.SystemFoldersToTop);
                        List<InventoryBase> Inventory = this.Bot.Inventory.Store.GetContents(parentID);
                        foreach (InventoryBase InvItem in Inventory)
                        {
                            if ((InvItem is InventoryFolder && InvItem.Name == folder))
                            {
                                newdirID = InvItem.UUID;
                                break;

                            }
                        }
                    }
                }
                // The path shown and stored starts with "/".
                if (!newdir.StartsWith("/"))
                {
                    newdir = "/" + newdir;
                }
                this.Bot.CommandReply(comminf, "Changing directory to: " + newdir);
                if (newdirID == LLUUID.Zero)
                {
                    // The path shown is the requested one, and curDirectory and curDirectoryID
                    // keep their old values.
                    this.Bot.CommandReply(comminf, "Could not find directory: " + newdir);
                }
                else
                {
                    this.Bot.curDirectoryID = newdirID;
                    this.Bot.curDirectory = newdir;
                }
            }
            else
            {
                this.Bot.CommandReply(comminf, "Usage: cd [directory]");
                this.Bot.CommandReply(comminf, "Example: cd /Notecards");
            }
            // The same text is returned whether the change succeeded, failed or the usage was
            // shown.
            return "ls shown";
        }
    }
}
