namespace RenriVex.Commands
{
    /// <summary>
    /// Only the name, description and category are set. This class does not override Execute.
    /// </summary>
    public class DeleteThisCommand : Command
    {
        public DeleteThisCommand(BotCore Bot)
        {
            Name = "deletethis";
            Description = "deletes the object that you selected last, by clicking it with right.";
            Category = Command.CommandCategory.Build;
        }

    }
}
