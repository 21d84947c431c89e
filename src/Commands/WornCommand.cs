/*
 * Builds a reply listing the clothing the bot is wearing by scanning its appearance wearable
 * slots. The position of each filled slot is treated as its wearable type and turned into a name
 * by GetWearTypeName. Execute sends the joined list through Bot.CommandReply and then returns a
 * fixed string.
 */
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex.Commands
{
    public class WornCommand : Command
    {
        public WornCommand(BotCore Bot)
        {
            Name = "worn";
            Description = "shows a list of the worn clothes.";
            Category = CommandCategory.Appearance;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            // A slot counts as worn when its ID is not LLUUID.Zero, and the slot's index is stored
            // rather than the ID because GetWearTypeName maps that index to a type.
            List<byte> wornItems = new List<byte>();
            for (byte i = 0; i < Bot.Appearance.Wearables.Length; i++)
            {
                if (Bot.Appearance.Wearables[i] != LLUUID.Zero)
                    wornItems.Add(i);
            }

            // If nothing is worn, the reply is only this header. Otherwise each name is added
            // after a space, so wearing shape and hair gives "you are currently wearing: shape
            // hair".
            string Response = "you are currently wearing:";

            foreach (byte type in wornItems)
                Response += " " + GetWearTypeName(type);

            Bot.CommandReply(comminf, Response);

            // This return value is the same whatever was found. The list reaches the user only
            // through CommandReply.
            return "Takeoff Clothes";
        }

        public string GetWearTypeName(byte type)
        {
            // A type with no case below leaves this empty, so it adds a bare space to the reply.
            string ret = "";
            switch ((WearableType)type)
            {
                case WearableType.Shape:
                    ret = "shape";
                    break;
                case WearableType.Skin:
                    ret = "skin";
                    break;
                case WearableType.Hair:
                    ret = "hair";
                    break;
                case WearableType.Eyes:
                    ret = "eyes";
                    break;
                case WearableType.Shirt:
                    ret = "shirt";
                    break;
                case WearableType.Pants:
                    ret = "pants";
                    break;
                case WearableType.Shoes:
                    ret = "shoes";
                    break;
                case WearableType.Socks:
                    ret = "socks";
                    break;
                case WearableType.Jacket:
                    ret = "jacket";
                    break;
                case WearableType.Gloves:
                    ret = "gloves";
                    break;
                case WearableType.Undershirt:
                    ret = "undershirt";
                    break;
                case WearableType.Underpants:
                    ret = "underpants";
                    break;
                case WearableType.Skirt:
                    ret = "skirt";
                    break;
            }

            return ret;
        }
    }
}
