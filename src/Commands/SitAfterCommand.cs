/*
 * Remembers a seat to take later: finds the named avatar in Bot.AvatarList and, if it is sitting,
 * stores the object it sits on in Bot.SitAfterPlace and its local ID in Bot.SitAfterUserID.
 */
using System;
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex.Commands
{
    public class SitAfterCommand : Command
    {
        public SitAfterCommand(BotCore Bot)
        {
            Name = "sitafter";
            Description = "makes the avatar sit on the object after someone else standed up";
            Category = Command.CommandCategory.Movement;
        }
        
        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            if (args.Length > 1)
            {
                foreach (Avatar av in this.Bot.AvatarList.Values)
                {
                    string name = av.Name.Trim().ToLower();
                    // The name is the whole message after the command word, trimmed and
                    // lower-cased, so a two-word name such as "Alex Example" matches regardless of
                    // case.
                    string argname = comminf.message.Remove(0, args[0].Length).Trim().ToLower();
                    // The loop does not stop at a match: if several avatars match, the last one's
                    // values are kept, and with no match no reply is sent.
                    if (name == argname)
                    {
                        // Zero means the avatar is not sitting on an object.
                        if (av.SittingOn != 0)
                        {
                            Bot.SitAfterPlace = av.SittingOn;
                            Bot.SitAfterUserID = av.LocalID;
                            this.Bot.CommandReply(comminf, "SitAfter is set.");
                        }
                        else
                        {
                            this.Bot.CommandReply(comminf, "Avatar is not sitting.");
                        }
                    }
                }
            }
            else
            {
                this.Bot.CommandReply(comminf, "please fill an full Secondlife name after /sitafter like: \"/sitafter Alex Example\"");
            }
            return "sitafter";
        }
    }
}
