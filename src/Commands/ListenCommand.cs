/*
 * Registers the caller as a listener for both local chat and script dialogs on the bot, with the
 * reply address taken from the CommunicationInfo. Each call adds a new pair, even when the caller
 * already listens.
 */
namespace RenriVex.Commands
{
    /// <summary>
    /// Relays local chat and script dialogs to the caller, by IM or MSN, until /stoplisten.
    /// </summary>
    public class ListenCommand : Command
    {
        public ListenCommand(BotCore Bot)
        {
            Name = "listen";
            Description = "relays local chat and dialogs to you, until /stoplisten.";
            Category = CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            lock (Bot.SLChatListeners)
            {
                // An MSN caller is addressed by its MSN session key alone, and an IM or user
                // interface caller by its user key and session key. Both lists are changed under
                // the lock of SLChatListeners.
                if (comminf.CommType == CommunicationType.MSN)
                {
                    Bot.SLChatListeners.Add(new SLChatListener(comminf.msnsessionkey));
                    Bot.SLDialogListeners.Add(new SLDialogListener(comminf.msnsessionkey));
                }
                else
                {
                    Bot.SLChatListeners.Add(new SLChatListener(comminf.userkey, comminf.sessionkey));
                    Bot.SLDialogListeners.Add(new SLDialogListener(comminf.userkey, comminf.sessionkey));
                }
            }
            Bot.CommandReply(comminf, "listening to local chat and dialogs. use /stoplisten to stop.");
            return "listen";
        }
    }
}
