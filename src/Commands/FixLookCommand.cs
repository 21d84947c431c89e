/*
 * Handles the fixlook command by asking the bot's appearance manager to resend the avatar's
 * appearance, then returns a fixed result string without replying to anyone.
 */
using libsecondlife;
using libsecondlife.TestClient;
namespace RenriVex.Commands
{
    public class FixLookCommand : Command
    {
        public FixLookCommand(BotCore Bot)
        {
            Name = "fixlook";
            Description = "gets rid of the ruthed avatar.";
            Category = CommandCategory.Appearance;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            Bot.Appearance.UpdateAppearance();
            return "Fixlook";
        }
    }
}
