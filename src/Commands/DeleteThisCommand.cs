/*
 * Deletes the object the sending avatar last pointed at. The sender's entry in
 * Bot.AgentsPointingAt gives the object's UUID, the primitives known for the current simulator are
 * searched for it, and the object manager is asked to delete it by its simulator-local ID.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class DeleteThisCommand : Command
    {
        public DeleteThisCommand(BotCore Bot)
        {
            Name = "deletethis";
            Description = "deletes the object that you selected last, by clicking it with right.";
            Category = Command.CommandCategory.Build;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // AgentsPointingAt is locked first and SimPrims inside it, so neither collection
            // changes while it is searched.
            lock (Bot.AgentsPointingAt)
            {
                foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                {
                    if (apa.Avatar == comminf.userkey)
                    {
                        lock (Bot.SimPrims)
                        {
                            if (Bot.SimPrims.ContainsKey(Bot.Network.CurrentSim))
                            {
                                foreach (Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                                {
                                    if (prim.ID == apa.Object)
                                    {
                                        Bot.Objects.DeleteObject(Bot.Network.CurrentSim, prim.LocalID);
                                        Bot.CommandReply(comminf, "Object deleted.");
                                        return "object delete";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the sender has no entry or the object is not among the current
            // simulator's primitives, and then no reply is sent.
            return "objectbeing delete";
        }

    }
}
