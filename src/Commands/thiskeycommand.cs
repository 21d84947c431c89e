using libsecondlife;

namespace RenriVex.Commands
{
    /// <summary>
    /// Declares only its name, description and category; it adds no Execute of its own.
    /// </summary>
    public class ThisKeyCommand : Command
    {
        public ThisKeyCommand(BotCore Bot)
        {
            Name = "thiskey";
            Description = "gets the key of the last selected object. \"usage: /thiskey\"";
            Category = CommandCategory.Find;
        }
    }
}
