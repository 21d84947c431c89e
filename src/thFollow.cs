/*
 * State for following a target: its position, UUID and local ID, a sit key and sitting flag, and
 * whether following is on; the constructor starts everything zeroed and off.
 */
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex
{
    public class thFollow
    {
        public bool enabled;
        public bool available;
        public LLVector3 pos;
        public LLUUID key;
        public uint localkey;
        public uint sitkey;
        public bool sitting;

        public thFollow()
        {
            this.pos = LLVector3.Zero;
            this.key = LLUUID.Zero;
            this.localkey = 0;
            this.sitkey = 0;
            this.sitting = false;
            this.enabled = false;
            this.available = false;
        }
    }
}
