/*
 * Defines five chat commands. Each sets its name, description and category in the constructor and
 * acts through the shared Bot object in Execute. Execute gets the parsed words in args and the
 * full message and sender in comminf, and may answer the sender with Bot.CommandReply. The
 * commands set flight, rez a named item from the current inventory folder, pay the sender, toggle
 * busy mode, or stop repeating animations, and each returns a fixed string to its caller.
 */
using System;
using System.Collections.Generic;

namespace RenriVex.Commands
{
    public class FlyCommand : Command
    {
        public FlyCommand(BotCore Bot)
        {
            Name = "fly";
            Description = "makes the bot fly.";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Only sets the flight flag on the bot's movement state; the reply goes out right
            // after without checking that flight took effect.
            Bot.Self.Movement.Fly = true;
            Bot.CommandReply(comminf, "Command sent.");
            return "flies";
        }
    }

    public class RezInvoCommand : Command
    {
        public RezInvoCommand(BotCore Bot)
        {
            Name = "rezinvo";
            Description = "rezzes an inventory";
            Category = CommandCategory.Inventory;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // A name must follow the command word; with the command word alone nothing is looked
            // up and no reply is sent.
            if (args.Length > 1)
            {
                // Asks for the current folder's folders and items sorted by date, then the next
                // line reads whatever the local store holds for that folder.
                Bot.Inventory.RequestFolderContents(Bot.curDirectoryID, Bot.Self.AgentID, true, true, libsecondlife.InventorySortOrder.ByDate);
                List<libsecondlife.InventoryBase> contents = Bot.Inventory.Store.GetContents(Bot.curDirectoryID);
                foreach(libsecondlife.InventoryBase inv in contents)
                {
                    if(inv is libsecondlife.InventoryItem)
                    {
                        libsecondlife.InventoryItem invo = (libsecondlife.InventoryItem)inv;
                        // The wanted name is the raw message with the first word's length cut off,
                        // so names with spaces survive: "rezinvo My Box" minus 7 characters gives
                        // " My Box", which trimmed and lowercased matches an item named "my box ".
                        // Folders are skipped by the type test above.
                        if(invo.Name.Trim().ToLower() == comminf.message.Substring(args[0].Length).Trim().ToLower())
                        {
                            // rezzed beside the bot
                            Bot.Inventory.RequestRezFromInventory(Bot.Network.CurrentSim, libsecondlife.LLQuaternion.Identity, Bot.Self.SimPosition + new libsecondlife.LLVector3(1, 0, 0), invo);
                            // The item was asked to rez one unit along the region's X axis from
                            // the bot's position, with identity rotation, before this reply is
                            // sent.
                            Bot.CommandReply(comminf, "Rezzing " + invo.Name + ".");
                            // Stops at the first match, so when several items share a name only
                            // one is rezzed.
                            break;
                        }
                    }
                }
            }
            return "ls shown";
        }
    }

    public class GiveCashCommand : Command
    {
        public GiveCashCommand(BotCore Bot)
        {
            Name = "givecash";
            Description = "Gives you cash. \"usage: /givecash AMOUNT\"";
            Category = CommandCategory.Finances;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Requires exactly two words, the command and the amount; any other count does nothing
            // and sends no reply.
            if (args.Length == 2)
            {
                // A non-numeric amount makes Convert.ToInt32 throw, and this method does not catch
                // it.
                int amount = Convert.ToInt32(args[1]);
                if(amount > 0)
                {
                    // Requests above the balance are capped: with a balance of 50 and a request of
                    // 200, the sender receives 50. The money goes to comminf.userkey and no
                    // confirmation is replied.
                    if(amount > Bot.Self.Balance) 
                    { 
                        Bot.Self.GiveMoney(comminf.userkey, Bot.Self.Balance, string.Empty, libsecondlife.MoneyTransactionType.Gift, libsecondlife.TransactionFlags.None);
                    }
                    else
                    {
                        Bot.Self.GiveMoney(comminf.userkey, amount, string.Empty, libsecondlife.MoneyTransactionType.Gift, libsecondlife.TransactionFlags.None);
                    }
                }
                else
                {
                    Bot.CommandReply(comminf, "You cant request money amounts of zero or less.");
                }
            }
            return "sellpriceset";
        }
    }

    public class BusyCommand : Command
    {
        public BusyCommand(BotCore Bot)
        {
            Name = "busy";
            Description = "toggles the users busy status. \"usage: /busy";
            Category = CommandCategory.Status;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // The state is read, flipped, then read again for the reply, so the message reports
            // the new mode.
            Bot.States.SetBusy(!Bot.States.IsBusy());
            Bot.CommandReply(comminf, "setting busymode to " + Bot.States.IsBusy());
            return "busy";
        }
    }

    public class StopRepeatAnimsCommand : Command
    {
        public StopRepeatAnimsCommand(BotCore Bot)
        {
            Name = "stoprepeatanims";
            Description = "stops repeating someones animations.";
            Category = CommandCategory.Animation;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Sends no reply to the sender.
            Bot.Animations.StopRepeating();
            return "Clone";
        }
    }
}
