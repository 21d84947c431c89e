// Replacement for the packet classes of the libsecondlife client library: the packets the
// program builds or handles, with the blocks and fields it sets and reads.
using libsecondlife;

namespace libsecondlife.Packets
{
    /// <summary>
    /// Only the packet types the program uses are listed here, far fewer than the library has, and
    /// each takes its number from its place in this list.
    /// </summary>
    public enum PacketType
    {
        PacketAck, DirFindQuery, DirPeopleReply, AcceptFriendship, DeclineFriendship, StartLure,
        AgentFOV, ScriptDialogReply, SoundTrigger, AvatarAppearance, AgentSetAppearance,
        AgentIsNowWearing, AgentWearablesUpdate, MuteListRequest, MuteListUpdate, RequestXfer,
        SendXferPacket, ConfirmXferPacket
    }

    public abstract class Packet
    {
        /// <summary>
        /// Packets here have only their type: no header and no conversion to or from bytes, both of
        /// which library packets have.
        /// </summary>
        public abstract PacketType Type { get; }
    }

    /// <summary>
    /// This block and TransactionBlockBlock are shared by several packets in this stub, where the
    /// library gives each packet its own nested block classes.
    /// </summary>
    public class AgentDataBlock
    {
        public LLUUID AgentID = LLUUID.Zero;
        public LLUUID SessionID = LLUUID.Zero;
    }

    public class TransactionBlockBlock
    {
        public LLUUID TransactionID = LLUUID.Zero;
    }

    /// <summary>
    /// One block serves all three transfer packets here, so each carries the fields of the others;
    /// in the library each packet's block has only its own.
    /// </summary>
    public class XferIDBlock
    {
        public ulong ID;
        public uint Packet;
        public byte[] Filename;
        public byte FilePath;
        public bool DeleteOnCompletion, UseBigPackets;
        public LLUUID VFileID = LLUUID.Zero;
        public short VFileType;
    }

    public class PacketAckPacket : Packet
    {
        public override PacketType Type { get { return PacketType.PacketAck; } }
    }

    public class DirFindQueryPacket : Packet
    {
        public class QueryDataBlock
        {
            public LLUUID QueryID = LLUUID.Zero;
            public byte[] QueryText;
            public uint QueryFlags;
            public int QueryStart;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public QueryDataBlock QueryData = new QueryDataBlock();
        public override PacketType Type { get { return PacketType.DirFindQuery; } }
    }

    public class DirPeopleReplyPacket : Packet
    {
        public class QueryDataBlock
        {
            public LLUUID QueryID = LLUUID.Zero;
        }

        public class QueryRepliesBlock
        {
            public LLUUID AgentID = LLUUID.Zero;
            public byte[] FirstName, LastName;
        }

        public QueryDataBlock QueryData = new QueryDataBlock();
        public QueryRepliesBlock[] QueryReplies = new QueryRepliesBlock[0];
        public override PacketType Type { get { return PacketType.DirPeopleReply; } }
    }

    public class AcceptFriendshipPacket : Packet
    {
        public class FolderDataBlock
        {
            public LLUUID FolderID = LLUUID.Zero;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public TransactionBlockBlock TransactionBlock = new TransactionBlockBlock();
        public FolderDataBlock[] FolderData;
        public override PacketType Type { get { return PacketType.AcceptFriendship; } }
    }

    public class DeclineFriendshipPacket : Packet
    {
        public AgentDataBlock AgentData = new AgentDataBlock();
        public TransactionBlockBlock TransactionBlock = new TransactionBlockBlock();
        public override PacketType Type { get { return PacketType.DeclineFriendship; } }
    }

    public class StartLurePacket : Packet
    {
        public class InfoBlock
        {
            public byte LureType;
            public byte[] Message;
        }

        public class TargetDataBlock
        {
            public LLUUID TargetID = LLUUID.Zero;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public InfoBlock Info = new InfoBlock();
        public TargetDataBlock[] TargetData;
        public override PacketType Type { get { return PacketType.StartLure; } }
    }

    public class AgentFOVPacket : Packet
    {
        public class FOVBlockBlock
        {
            public uint GenCounter;
            public float VerticalAngle;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public FOVBlockBlock FOVBlock = new FOVBlockBlock();
        public override PacketType Type { get { return PacketType.AgentFOV; } }
    }

    public class ScriptDialogReplyPacket : Packet
    {
        public class DataBlock
        {
            public LLUUID ObjectID = LLUUID.Zero;
            public int ChatChannel, ButtonIndex;
            public byte[] ButtonLabel;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public DataBlock Data = new DataBlock();
        public override PacketType Type { get { return PacketType.ScriptDialogReply; } }
    }

    public class SoundTriggerPacket : Packet
    {
        public class SoundDataBlock
        {
            public LLUUID SoundID = LLUUID.Zero, OwnerID = LLUUID.Zero, ObjectID = LLUUID.Zero, ParentID = LLUUID.Zero;
            public ulong Handle;
            public LLVector3 Position;
            public float Gain;
        }

        public SoundDataBlock SoundData = new SoundDataBlock();
        public override PacketType Type { get { return PacketType.SoundTrigger; } }
    }

    public class VisualParamBlock
    {
        public byte ParamValue;
    }

    public class ObjectDataBlock
    {
        public byte[] TextureEntry;
    }

    public class AvatarAppearancePacket : Packet
    {
        public class SenderBlock
        {
            public LLUUID ID = LLUUID.Zero;
        }

        public SenderBlock Sender = new SenderBlock();
        public ObjectDataBlock ObjectData = new ObjectDataBlock();
        public VisualParamBlock[] VisualParam;
        public override PacketType Type { get { return PacketType.AvatarAppearance; } }
    }

    public class AgentSetAppearancePacket : Packet
    {
        public class AgentDataBlock
        {
            public LLUUID AgentID = LLUUID.Zero, SessionID = LLUUID.Zero;
            public uint SerialNum;
            public LLVector3 Size;
        }

        public class VisualParamBlock
        {
            public byte ParamValue;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public ObjectDataBlock ObjectData = new ObjectDataBlock();
        public VisualParamBlock[] VisualParam;
        public override PacketType Type { get { return PacketType.AgentSetAppearance; } }
    }

    public class WearableDataBlock
    {
        public LLUUID ItemID = LLUUID.Zero;
        public byte WearableType;
    }

    public class AgentIsNowWearingPacket : Packet
    {
        /// <summary>
        /// Only adds a nested name to the shared block, so both wearable packets carry the same
        /// fields.
        /// </summary>
        public class WearableDataBlock : libsecondlife.Packets.WearableDataBlock { }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public WearableDataBlock[] WearableData;
        public override PacketType Type { get { return PacketType.AgentIsNowWearing; } }
    }

    public class AgentWearablesUpdatePacket : Packet
    {
        public class WearableDataBlock : libsecondlife.Packets.WearableDataBlock { }

        public WearableDataBlock[] WearableData;
        public override PacketType Type { get { return PacketType.AgentWearablesUpdate; } }
    }

    public class MuteListRequestPacket : Packet
    {
        public class MuteDataBlock
        {
            public uint MuteCRC;
        }

        public AgentDataBlock AgentData = new AgentDataBlock();
        public MuteDataBlock MuteData = new MuteDataBlock();
        public override PacketType Type { get { return PacketType.MuteListRequest; } }
    }

    public class MuteListUpdatePacket : Packet
    {
        public class MuteDataBlock
        {
            public byte[] Filename;
        }

        public MuteDataBlock MuteData = new MuteDataBlock();
        public override PacketType Type { get { return PacketType.MuteListUpdate; } }
    }

    public class RequestXferPacket : Packet
    {
        public XferIDBlock XferID = new XferIDBlock();
        public override PacketType Type { get { return PacketType.RequestXfer; } }
    }

    public class SendXferPacketPacket : Packet
    {
        public class DataPacketBlock
        {
            public byte[] Data;
        }

        public XferIDBlock XferID = new XferIDBlock();
        public DataPacketBlock DataPacket = new DataPacketBlock();
        public override PacketType Type { get { return PacketType.SendXferPacket; } }
    }

    public class ConfirmXferPacketPacket : Packet
    {
        public XferIDBlock XferID = new XferIDBlock();
        public override PacketType Type { get { return PacketType.ConfirmXferPacket; } }
    }
}
