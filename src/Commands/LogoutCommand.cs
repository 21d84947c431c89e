/*
 * Handles the "logout" chat command: it replies to the sender, turns the bot off through the bot
 * core, and returns the string "busy".
 */
namespace RenriVex.Commands
{
    public class LogoutCommand : Command
    {
        public LogoutCommand(BotCore Bot)
        {
            Name = "logout";
            Description = "turns off a bot. \"usage: /logout";
            Category = CommandCategory.Status;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            Bot.CommandReply(comminf, "logging this bot out.");
            Bot.TurnOffBot();
            return "busy";
        }
    }
}
