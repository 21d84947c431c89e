/*
 * Defines the base for bot commands. Each subclass supplies Execute, which takes the communication
 * context and the split arguments and returns a string. The shared helpers reach the running bot
 * through the Bot field. ErrorReply and FindInCurrentDirectory both call into Bot, so it must be
 * set before either is used.
 */
namespace RenriVex
{
    public abstract class Command
    {
        public enum CommandCategory
        {
            Animation,
            Appearance,
            Build,
            Communication,
            Friendlist,
            Finances,
            Find,
            Group,
            Info,
            Inventory,
            Movement,
            Status
        };

        public string Name;
        public string Description;
        public string LocalChatTrigger;
        public bool Show = true;
        public CommandCategory Category;
        /// <summary>
        /// Must be assigned before ErrorReply or FindInCurrentDirectory run, since both dereference
        /// it.
        /// </summary>
        public BotCore Bot;

        public abstract string Execute(CommunicationInfo comminf, string[] args);

        public enum ErrorType
        {
            WRONGUSAGE,
        };

        public void ErrorReply(CommunicationInfo comminf, ErrorType errorType)
        {
            switch (errorType)
            {
                case ErrorType.WRONGUSAGE:
                    // The reply goes back through the same communication context and names this
                    // command, so the user knows which help entry to read.
                    Bot.CommandReply(comminf, "wrong usage of parameters. use \"/help " + this.Name + "\" to see how the parameters should be used");
                    break;
            }
        }

        /// <summary>
        /// The entry of the current inventory folder with that name (any case), or null.
        /// </summary>
        public libsecondlife.InventoryBase FindInCurrentDirectory(string name)
        {
            // Requests the current folder's contents, folders and items, sorted folders by name,
            // before searching. The loop below then reads the local store as it stands when it
            // runs.
            Bot.Inventory.RequestFolderContents(Bot.curDirectoryID, Bot.Self.AgentID, true, true, libsecondlife.InventorySortOrder.FoldersByName);
            // Both sides are trimmed and lower-cased, so " Box " matches "box". The first match in
            // store order wins.
            foreach (libsecondlife.InventoryBase item in Bot.Inventory.Store.GetContents(Bot.curDirectoryID))
                if (item.Name.ToLower().Trim() == name.ToLower().Trim())
                    return item;
            return null;
        }

        /// <summary>
        /// Lets lists and combo boxes show the command by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
