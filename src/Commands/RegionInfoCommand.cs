/*
 * Chat command that replies with the grid's description of a region named in the arguments, or of
 * the bot's current region when no name is given.
 */
using System;
using libsecondlife;

namespace RenriVex.Commands
{
    public class RegionInfoCommand : Command
    {
        public RegionInfoCommand(BotCore Bot)
        {
            Name = "regioninfo";
            Description = "shows the info of the given region, can also show info about the current region if no name is given. \"usage: /regioninfo [name]\"";
            Category = CommandCategory.Info;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // With no name, the current region's name is appended, so the join below handles both
            // cases.
            if (args.Length == 1)
            {
                args = new string[] { args[0], Bot.Network.CurrentSim.Name };
            }
            string regionName = "";
            // Words from index 1 on are joined with spaces and trimmed. For example, regioninfo,
            // Some, Region gives "Some Region".
            for (int i = 1; i < args.Length; i++)
			{
                regionName = regionName + args[i] + " ";
			}
            regionName = regionName.Trim();
            GridRegion region;
            if (Bot.Grid.GetGridRegion(regionName, GridLayerType.Objects, out region))
                Bot.CommandReply(comminf, region.ToString().Trim('\r'));
            else
                Bot.CommandReply(comminf, "Could not find region: " + regionName);
            return "regioninfo";
        }
    }
}
