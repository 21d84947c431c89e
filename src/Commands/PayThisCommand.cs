/*
 * Chat command that pays an object the requester is pointing at. It checks for exactly one
 * whole-number, non-negative price, then scans the bot's pointing list for the requester's
 * entries. Each pointed-at object is looked up among the current region's prims, and the money is
 * sent to it. A wrong argument count, or a non-numeric or negative price, gets a help reply
 * instead of a payment.
 */
using System;
using libsecondlife;

namespace RenriVex.Commands
{
    public class PayThisCommand : Command
    {
        public PayThisCommand(BotCore Bot)
        {
            Name = "paythis";
            Description = "pays the last selected object with the given price. \"usage: /paythis  [price]\"";
            Category = CommandCategory.Finances;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // args[0] is the command itself, so exactly one price must follow it.
            if (args.Length == 2)
            {
                int price=0;
                if (int.TryParse(args[1], out price))
                {
                    // Zero passes this check, so a price of 0 still sends a payment.
                    if (price >= 0)
                    {
                        // The pointing list stays locked for the whole scan. A requester with
                        // several entries gets one payment for each entry whose object is found.
                        lock (Bot.AgentsPointingAt)
                        {
                            foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                            {
                                if (apa.Avatar == comminf.userkey)
                                {
                                    // Only prims in the bot's current region are searched, so an
                                    // object found nowhere there gets no payment and no reply.
                                    foreach (Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                                    {
                                        if (prim.ID == apa.Object)
                                        {
                                            Bot.Self.GiveMoney(prim.ID, price, "", MoneyTransactionType.PayObject, TransactionFlags.None);
                                        }
                                    }
                                } 
                            }
                        }
                    }
                    else
                    {
                        Bot.CommandReply(comminf, "price is underzero. use \"/help paythis\" to see how the parameters should be used");
                    }
                }
                else
                {
                    Bot.CommandReply(comminf, "price is not numberic. use \"/help paythis\" to see how the parameters should be used");
                }
            }
            else
            {
                Bot.CommandReply(comminf, "wrong usage of parameters. use \"/help paythis\" to see how the parameters should be used");
            }
            return "sellpriceset";
        }
    }
}
