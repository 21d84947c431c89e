namespace RenriVex
{
    /// <summary>
    /// Base for bot commands; Bot must be set before ErrorReply is called.
    /// </summary>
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
        public BotCore Bot;

        public abstract string Execute(CommunicationInfo comminf, string[] args);

        public enum ErrorType
        {
            WRONGUSAGE,
        };

        /// <summary>
        /// Only WRONGUSAGE sends a reply; other values send nothing. The reply quotes Name as the
        /// /help argument.
        /// </summary>
        public void ErrorReply(CommunicationInfo comminf, ErrorType et)
        {
            switch (et)
            {
                case ErrorType.WRONGUSAGE:
                    Bot.CommandReply(comminf, "wrong usage of parameters. use \"/help " + this.Name + "\" to see how the parameters should be used");
                    break;
            }
        }

        /// <summary>
        /// Lets list controls show the command's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
