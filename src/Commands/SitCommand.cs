/*
 * Lets a chat command make the bot sit on a named object. The matches are cached in
 * Bot.sitlocations, and the name is cached in Bot.lastobjectsearch, so repeated calls with the
 * same name walk through the objects one by one.
 */
using System.Collections.Generic;
using libsecondlife.TestClient;
using libsecondlife;

namespace RenriVex.Commands
{
    public class SitCommand : Command
    {
        public SitCommand(BotCore Bot)
        {
            Name = "sit";
            Description = "makes the avatar sit on the object usage: /sit [object]";
            Category = CommandCategory.Movement;
        }

        /// <summary>
        /// A new name looks the region's objects of that name up, nearest first, into
        /// Bot.sitlocations; the same name again sits on the next one found.
        /// </summary>
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length < 2)
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
                return "sit";
            }
            string name = BotCore.combineCmdArg(args).ToLower();
            // A fresh search also runs when the cached list is used up, so after the farthest
            // match the next call starts again from the nearest.
            if (name != Bot.lastobjectsearch || Bot.sitlocations.Count == 0)
            {
                Bot.lastobjectsearch = name;
                Bot.sitlocations.Clear();
                List<Primitive> found = new List<Primitive>();
                // Holds the lock on SimPrims for the whole scan, so code that takes the same lock
                // cannot change the table while it is enumerated.
                lock (Bot.SimPrims)
                {
                    if (Bot.SimPrims.ContainsKey(Bot.Network.CurrentSim))
                    {
                        foreach (Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                        {
                            // Matching compares the whole name in lower case, so a partial name
                            // does not match.
                            if (prim.Name.ToLower() == name)
                                found.Add(prim);
                        }
                    }
                }
                LLVector3 here = Bot.Self.SimPosition;
                // Sorts ascending by the distance from each prim's Bot.GlobalPosition to the
                // agent's SimPosition; matches 12 m and 3 m away end up ordered as 3 m, then 12 m.
                found.Sort(delegate(Primitive a, Primitive b) { return LLVector3.Dist(Bot.GlobalPosition(a), here).CompareTo(LLVector3.Dist(Bot.GlobalPosition(b), here)); });
                foreach (Primitive prim in found)
                    Bot.sitlocations.Add(prim.ID);
            }
            if (Bot.sitlocations.Count == 0)
            {
                Bot.CommandReply(comminf, "Couldnt find " + name + " nearby.");
                return "sit";
            }
            Bot.AvSit(Bot.sitlocations[0], LLVector3.Zero);
            // Dropping the used ID makes the next call with the same name take the next-nearest
            // match.
            Bot.sitlocations.RemoveAt(0);
            Bot.CommandReply(comminf, "Sitting on " + name + ".");
            return "sits";
        }
    }
}
