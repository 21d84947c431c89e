/*
 * Chat command that says a message on a chosen local chat channel, including negative channels.
 */
using System;
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex.Commands
{
    public class SayChanCommand : Command
    {
        public SayChanCommand(BotCore Bot)
        {
            Name = "saychan";
            Description = "say to localchat channel. (could also let you talk on negative channels) \"usage: /saychan NUM MESSAGE\"";
            Category = CommandCategory.Communication;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {           
            // Needs the command, a channel number and at least one word of message.
            if(args.Length > 2)
            {
                int chan = 0;
                // A channel that does not parse as a number sends nothing and gives no reply.
                if (int.TryParse(args[1], out chan))
                {
                    // The text is cut from the raw message rather than rebuilt from args, so its
                    // spacing is kept. For "saychan 5 hi  there" the channel is found at 8, so
                    // 8+1+1=10 characters are removed and "hi  there" is said.
                    string message = comminf.message.Remove(0, comminf.message.IndexOf(args[1])+args[1].Length+1);
                    Bot.LocalChat(chan, message, ChatType.Normal);
                }
            }
            else
            {
                Bot.CommandReply(comminf, "no message");
            }
            return "message sent";
        }
    }
}
