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
    }
}
