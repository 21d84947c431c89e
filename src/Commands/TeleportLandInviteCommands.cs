/*
 * Three commands: send the requesting user a teleport offer to the bot's location, stop flying,
 * and send a friendship invite by name through the bot's people search. None of them wait for a
 * result; each returns a fixed status string.
 */
using libsecondlife;
using System.Xml.Serialization;
using libsecondlife.Packets;

namespace RenriVex.Commands
{
    public class TeleportMeCommand : Command
    {
        public TeleportMeCommand(BotCore Bot)
        {
            Name = "teleportme";
            Description = "makes the bot send you a teleport to its location.";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // The offer is built by hand: the bot's agent and session IDs name the sender, and the
            // single target block holds the key of the user who issued the command.
            StartLurePacket Lure = new StartLurePacket();
            Lure.AgentData.AgentID = Bot.Self.AgentID;
            Lure.AgentData.SessionID = Bot.Self.SessionID;
            Lure.Info.LureType = 0;
            Lure.Info.Message = Helpers.StringToField("okay here you go");
            Lure.TargetData = new StartLurePacket.TargetDataBlock[1];
            Lure.TargetData[0] = new StartLurePacket.TargetDataBlock();
            Lure.TargetData[0].TargetID = comminf.userkey;

            Bot.Network.SendPacket(Lure);
            return "teleported";
        }
    }

    public class LandCommand : Command
    {
        public LandCommand(BotCore Bot)
        {
            Name = "land";
            Description = "makes the bot land.";
            Category = CommandCategory.Movement;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // The reply confirms only that the flag was cleared, not that the bot has touched
            // down.
            Bot.Self.Movement.Fly = false;
            Bot.CommandReply(comminf, "Command sent.");
            return "lands";
        }
    }

    public class InviteFriendCommand : Command
    {
        public InviteFriendCommand(BotCore Bot)
        {
            Name = "invitefriend";
            Description = "sends an friendship invite to the person. \"usage: /invitefriend [Firstname] [Lastname]\"";
            Category = CommandCategory.Friendlist;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // Runs only with exactly a first and a last name; any other arg count does nothing and
            // sends no error, yet still returns 'all rights'.
            if (args.Length == 3)
            {
                Bot.FindPeople(args[1] + " " + args[2], PeopleFindAction.InviteFriend, comminf, new string[0]); 
            }
            
            return "all rights";
        }
    }
}
