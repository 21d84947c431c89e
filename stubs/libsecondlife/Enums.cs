// Replacement for the enumerations of the libsecondlife client library: only the values the
// program names.
namespace libsecondlife
{
    /// <summary>
    /// Texture is 1 here because the values count from 0 in order. The real library uses the
    /// protocol codes, with Texture 0 and Unknown -1.
    /// </summary>
    public enum AssetType
    {
        Unknown, Texture, Sound, CallingCard, Landmark, Script, Clothing, Object, Notecard, Folder,
        RootFolder, LSLText, LSLBytecode, TextureTGA, Bodypart, TrashFolder, SnapshotFolder,
        LostAndFoundFolder, SoundWAV, ImageTGA, ImageJPEG, Animation, Gesture, Simstate
    }

    public enum InventoryType
    {
        Texture, Sound, CallingCard, Landmark, Object, Notecard, LSL, Snapshot, Attachment, Wearable, Animation, Gesture
    }

    public enum InventorySortOrder
    {
        ByName, ByDate, FoldersByName, SystemFoldersToTop
    }

    /// <summary>The slot numbers of the worn items, 0 to 12.</summary>
    public enum WearableType : byte
    {
        Shape, Skin, Hair, Eyes, Shirt, Pants, Shoes, Socks, Jacket, Gloves, Undershirt, Underpants, Skirt,
        Invalid = 255
    }

    public enum AttachmentPoint : byte
    {
        Default = 0
    }

    public enum ChatType
    {
        Whisper, Normal, Shout, StartTyping, StopTyping, Debug
    }

    public enum ChatAudibleLevel
    {
        Not, Barely, Fully
    }

    public enum ChatSourceType
    {
        System, Agent, Object
    }

    public enum InstantMessageDialog
    {
        MessageFromAgent, MessageFromObject, SessionSend, GroupInvitation, GroupInvitationAccept,
        GroupInvitationDecline, TaskInventoryOffered, TaskInventoryAccepted, TaskInventoryDeclined,
        FriendshipOffered, RequestTeleport
    }

    public enum InstantMessageOnline
    {
        Online, Offline
    }

    [System.Flags]
    public enum ScriptPermission
    {
        /// <summary>
        /// Debit and TakeControls are 2 and 4 in the real library, as in LSL.
        /// </summary>
        None = 0, Debit = 1, TakeControls = 2, TriggerAnimation = 16, Attach = 32
    }

    public enum MoneyTransactionType
    {
        Gift, PayObject
    }

    public enum TransactionFlags
    {
        None
    }

    public enum PointAtType
    {
        None, Select, Grab
    }

    public enum LookAtType
    {
        None, Idle, Mouselook
    }

    public enum PermissionWho
    {
        Group, Everyone, NextOwner
    }

    [System.Flags]
    public enum PermissionMask
    {
        Transfer = 1 << 13, Modify = 1 << 14, Copy = 1 << 15, Move = 1 << 19
    }

    public enum GridLayerType
    {
        Objects, Terrain
    }

    public enum LoginStatus
    {
        Failed, ConnectingToLogin, Success
    }

    public enum ImageType
    {
        Normal, Baked
    }
}
