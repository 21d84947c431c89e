/*
 * Collects the matching chat listeners while holding the lock on Bot.SLChatListeners and removes
 * them after the scan. It then prunes dialog listeners with the same test and replies with the
 * outcome.
 */
using libsecondlife;
using System.Collections.Generic;

namespace RenriVex.Commands
{
    /// <summary>
    /// Removes every chat and dialog listener tied to the caller's session or messenger session.
    /// </summary>
    public class StopListenCommand : Command
    {
        public StopListenCommand(BotCore Bot)
        {
            Name = "stoplisten";
            Description = "stops listening on local chat";
            Category = CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            var found = false;
            var matches = new List<SLChatListener>();
            lock (Bot.SLChatListeners){
                foreach(SLChatListener listener in Bot.SLChatListeners){
                    // The non-short-circuit | evaluates both comparisons. A listener matches if
                    // either its session key or its messenger session key equals the caller's.
                    if (comminf.sessionkey == listener.sessionkey | comminf.msnsessionkey == listener.msnsessionkey)
                    {
                        matches.Add(listener);
                        found = true;
                    }
                }
                if (found)
                {
                    // Removal happens after the foreach, because changing the list while
                    // enumerating it would throw InvalidOperationException.
                    for(var i = 0; i < matches.Count; i++)
                    {
                        Bot.SLChatListeners.Remove(matches[i]);
                    }
                    // Dialog listeners are pruned only when at least one chat listener matched;
                    // otherwise they are left in place.
                    Bot.SLDialogListeners.RemoveAll(delegate(SLDialogListener listener) { return comminf.sessionkey == listener.sessionkey | comminf.msnsessionkey == listener.msnsessionkey; });
                    Bot.CommandReply(comminf,"listening stopped.");
                }
                else
                {
                    Bot.CommandReply(comminf,"couldn't find a listener, you should use /listen to add one.");
                }
            }
            return "listen";
        }
    }
}
