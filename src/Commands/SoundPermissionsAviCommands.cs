/*
 * Three chat commands that each turn one request into an action by the bot: one triggers a sound
 * by UUID at the bot's position in the current region, one changes object permissions on what the
 * sender last pointed at, and one applies a fixed appearance. Each Execute takes the sender from
 * CommunicationInfo, answers through Bot.CommandReply or ErrorReply, and returns a short status
 * string whatever the outcome.
 */
using System;
using System.Text.RegularExpressions;
using libsecondlife;
using libsecondlife.Packets;
using System.Collections.Generic;
using GhettoScript;

namespace RenriVex.Commands
{
    public class PlaySoundCommand : Command
    {
        public PlaySoundCommand(BotCore Bot)
        {
            Name = "playsound";
            Description = "Play a sound to the local area";
            Category = CommandCategory.Communication;
        }

        /// <summary>
        /// Reads the sound UUID from the raw message rather than from args: everything after the
        /// first 11 characters is parsed, so '/playsound ' followed by a UUID leaves just the UUID.
        /// A message of 11 characters or fewer gets the 'no UUID' reply and nothing is sent.
        /// </summary>
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (comminf.message.Length > 11)
            {
                SoundTriggerPacket Trigger = new SoundTriggerPacket();
                Trigger.SoundData.Gain = 1.0f;
                // Gain and position are set outside the try, so the sound is placed where the bot
                // stands at full gain; any exception inside the try, from the UUID parse through
                // the send, gives the 'false UUID' reply.
                Trigger.SoundData.Position = Bot.Self.SimPosition;

                try
                {
                    Trigger.SoundData.SoundID = new LLUUID(comminf.message.Substring(11));
                    Trigger.SoundData.ObjectID = LLUUID.Zero;
                    Trigger.SoundData.OwnerID = LLUUID.Zero;
                    Trigger.SoundData.ParentID = LLUUID.Zero;
                    Trigger.SoundData.Handle = Bot.Network.CurrentSim.Handle;

                    Bot.Network.SendPacket(Trigger);
                }
                catch (Exception)
                {
                    Bot.CommandReply(comminf, "false UUID");
                }
            }
            else
            {
                Bot.CommandReply(comminf, "no UUID");
            }

            // Returned even when the UUID was missing or unparsable, so failure shows only in the
            // reply to the user.
            return "message sent";
        }
    }

	public class ThisPermissionsCommand : Command
    {
        public ThisPermissionsCommand(BotCore Bot)
        {
            Name = "thispermissions";
            Description = "sets the permissions of the object you selected last. \"usage: /setpermissions [type] [permissions]\"." + 
                "type can be everyone, group or nextowner. permissions can contain +, -, m, c, o and t" +
                " ( m=mod c=copy t=transfer o=move +=setpermissiontrue -=setpermissionfalse) e.g. \"/thispermissions nextowner +cm-t\"";
            Category = CommandCategory.Build;
        }

        /// <summary>
        /// One requested change, built for each permission letter: a single permission bit and
        /// whether to grant or remove it.
        /// </summary>
        public struct PermissionOnOff
        {
            public PermissionMask type;
            public bool enabled;
        }

        /// <summary>
        /// Expects exactly three args: the command, the target class (everyone, group or nextowner)
        /// and a string of signs and letters. The whole string is parsed before anything is sent,
        /// so a bad target or an unknown character replies WRONGUSAGE and changes nothing.
        /// </summary>
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length == 3)
            {
                PermissionWho who = PermissionWho.NextOwner;
                List<uint> prims = new List<uint>();//list of ids to prims
                List<PermissionOnOff> changes = new List<PermissionOnOff>();

                // Maps each object the sender points at to its LocalID by scanning every prim
                // known in the current region. If several of the sender's entries point at the
                // same object its LocalID is added more than once; no match leaves the list empty.
                lock (Bot.AgentsPointingAt)
                {
                    foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                    {
                        if (apa.Avatar == comminf.userkey) //we found the avatar's point
                        {
                            foreach (libsecondlife.Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                            {
                                if (prim.ID == apa.Object)
                                {
                                    prims.Add(prim.LocalID);
                                }
                            }
                        }
                    }
                }

                switch (args[1].ToLower())
                {
                    case "everyone":
                        {
                            who = PermissionWho.Everyone;
                            break;
                        }
                    case "group":
                        {
                            who = PermissionWho.Group;
                            break;
                        }
                    case "nextowner":
                        {
                            who = PermissionWho.NextOwner;
                            break;
                        }
                    default:
                        {
                            ErrorReply(comminf, ErrorType.WRONGUSAGE);
                            return "thispermissions";
                        }
                }
                string permissions = args[2].ToLower();
                // Starts in grant mode, so letters before any sign are enabled; each + or -
                // switches the mode for the letters after it. For 'nextowner +cm-t' the loop
                // yields Copy on, Modify on, Transfer off, in that order.
                bool set = true;
                for (int i = 0; i < permissions.Length; i++)
                {
                    switch (permissions[i])
                    {
                        case '+':
                            {
                                set = true;
                                break;
                            }
                        case '-':
                            {
                                set = false;
                                break;
                            }
                        case 'c':
                            {
                                PermissionOnOff change; change.type = PermissionMask.Copy; change.enabled = set;
                                changes.Add(change);
                                break;
                            }
                        case 'm':
                            {
                                PermissionOnOff change; change.type = PermissionMask.Modify; change.enabled = set;
                                changes.Add(change);
                                break;
                            }
                        case 'o':
                            {
                                PermissionOnOff change; change.type = PermissionMask.Move; change.enabled = set;
                                changes.Add(change);
                                break;
                            }
                        case 't':
                            {
                                PermissionOnOff change; change.type = PermissionMask.Transfer; change.enabled = set;
                                changes.Add(change);
                                break;
                            }
                        default:
                            {
                                ErrorReply(comminf, ErrorType.WRONGUSAGE);
                                return "thispermissions";
                            }
                    }
                }
                // Each change is its own SetPermissions call over the same prim list, sent in the
                // order the letters appeared; the calls are made even when no prim was found.
                foreach (PermissionOnOff change in changes)
                {
                    Bot.Objects.SetPermissions(Bot.Network.CurrentSim,prims, who, change.type, change.enabled);
                }
            }
            else
            {
                ErrorReply(comminf, ErrorType.WRONGUSAGE);
            }
            return "thispermissions";
        }
    }

	public class StrangeAviCommand : Command
    {
        public StrangeAviCommand(BotCore Bot)
        {
            Name = "strangeavi";
            Description = "gives you a cool avi";
            Category = CommandCategory.Appearance;
            Show = false;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            Bot.Appearance.HardcodedAppearance();
            return "strangeavi";
        }
    }
}
