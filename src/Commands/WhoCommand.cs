/*
 * Replies with a text table of every other avatar cached in the bot's current region, giving each
 * one's name, distance and offset.
 */
using libsecondlife;

namespace RenriVex.Commands
{
    public class WhoCommand : Command
    {
        public WhoCommand(BotCore Bot)
        {
            Name = "who";
            Description = "see who is arround";
            Category = CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            string result = "";
            foreach (Avatar av in Bot.AvatarList.Values)
            {
                if (av.CurrentSim == Bot.Network.CurrentSim)
                {
                    if (av.ID != Bot.Self.AgentID)
                    {
                        // The offset is the bot's position minus the avatar's, and every figure is
                        // truncated to an int. For example, a bot at <10,10,20> and an avatar at
                        // <13,14,20> give distance 5 and offset <-3, -4, 0>.
                        LLVector3 offset = Bot.Self.SimPosition - av.Position;
                        result += "\n" + av.Name + " ||| " + (int)LLVector3.Dist(av.Position, Bot.Self.SimPosition) + " ||| <" + (int)offset.X + ", " + (int)offset.Y + ", " + (int)offset.Z + ">";
                    }
                }
            }
            Bot.CommandReply(comminf, "\nName ||| Distance ||| Position"+result);
            return "who";
        }
    }
}
