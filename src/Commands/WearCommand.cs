using libsecondlife;

namespace RenriVex.Commands
{
    /// <summary>
    /// Hidden from command listings; execution only returns the command name and wears nothing.
    /// </summary>
    public class WearCommand : Command
    {
        public WearCommand(BotCore Bot)
        {
            Name = "wear";
            Description = "wears the object/directory/clothing with the given name in the inventory. \"usage: /wear [name]\"";
            Category = CommandCategory.Appearance;
            Show = false;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            return "wear";
        }
    }
}
