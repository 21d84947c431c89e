/*
 * Builds a notecard that lists every command whose Show flag is set, grouped under an upper-case
 * header for each category. It creates the notecard in the bot's inventory only when the command
 * is given with no arguments.
 */
using System;
using System.Collections.Generic;
using libsecondlife;
using libsecondlife.TestClient;

namespace RenriVex.Commands
{
    public class HelpNoteCommand : Command
    {
        public HelpNoteCommand(BotCore Bot)
        {
            Name = "helpnote";
            Description = "gives you a helpnote.";
            Category = CommandCategory.Info;
            // Show is false, so this command leaves itself out of the note it writes.
            Show = false;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Only the bare command writes the note; with any extra argument nothing is created,
            // though the same result string is returned.
            if (args.Length == 1)
            {
                string list = "Torneno' SL Bot Command Note 0.705";

                // Walks the enum values from 0 up to CommandCategory.Status, so categories
                // numbered above Status never appear in the note.
                for (int i = 0; i <= (int)CommandCategory.Status; i++)
                {
                    string category = Enum.GetName(typeof(CommandCategory), i).ToLower();
                    category = category[0].ToString().ToLower()[0] + category.Substring(1);

                    string section = "";
                    foreach (Command command in Bot.Commands.Values)
                    {
                        if ((int)command.Category == i)
                        {
                            if(command.Show)
                            { 

                                // The header is added only when the category's first visible
                                // command is found, so a category with no visible commands adds
                                // nothing.
                                if (section.Length == 0)
                                {
                                    section = "\n\n\n-=" + category.ToUpper() + "=-\n\n\n";
                                }

                                section += "/" + command.Name.ToUpper() + " - " + command.Description + "\n\n";
                            }
                        }
                    }

                    // Each entry ends with two newlines; dropping the last two characters and
                    // adding one back leaves the final entry followed by a single newline.
                    if(section.Length > 0)
                        section = section.Remove(section.Length - 2) + "\n";

                    list += section;
                }

                Bot.InventoryTool.CreateNotecard("Command Note", "", list);
            }
            return "help";
        }
    }
}
