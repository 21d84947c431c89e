/*
 * Creates notecards in the user's inventory: CreateNotecardAsset wraps plain text in the notecard
 * text format, and CreateNotecard uploads those bytes as a new notecard item in the notecard
 * folder. The callback only prints whether creation succeeded.
 */
using System;
using System.Text;

namespace libsecondlife
{
    public class InventoryTools
    {
        private libsecondlife.InventoryManager inventory = null;

        public InventoryTools(libsecondlife.SecondLife client)
        {
            this.inventory = client.Inventory;
        }

        public void CreateNotecard(string name, string desc, string body)
        {
            inventory.RequestCreateItemFromAsset(CreateNotecardAsset(body), name, desc, libsecondlife.AssetType.Notecard,
                                                 libsecondlife.InventoryType.Notecard, inventory.FindFolderForType(libsecondlife.AssetType.Notecard), ItemCreatedCallback);
        }

        public void ItemCreatedCallback(bool success, string status, libsecondlife.LLUUID item, libsecondlife.LLUUID asset)
        {
            Console.WriteLine(success);
        }

        /// <summary>
        /// Builds a header with an empty embedded-items block, then the text length, the body and a
        /// closing brace.
        /// </summary>
        public static byte[] CreateNotecardAsset(string body)
        {
            string value = "Linden text version 1\n";
            value += "{\n";
            value += "LLEmbeddedItems version 1\n";
            value += "{\n";
            value += "count 0\n";
            value += "}\n";
            // The length counts the UTF-8 bytes of body, as it is encoded below: 3 for "hé".
            value += "Text length " + Encoding.UTF8.GetByteCount(body) + "\n";
            value += body;
            value += "}\n";
            byte[] stringBytes = Encoding.UTF8.GetBytes(value);
            // The array is one byte longer than the encoded text, so it ends in a zero byte.
            byte[] returnBytes = new byte[stringBytes.Length + 1];
            Array.Copy(stringBytes, 0, returnBytes, 0, stringBytes.Length);

            return returnBytes;
        }
    }
}
