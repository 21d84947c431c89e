using libsecondlife;

namespace RenriVex
{
    /// <summary>
    /// What BotCore reports to its window through OnBotEvent.
    /// </summary>
    public enum SLBOTEventType
    {
        ONLINE,
        OFFLINE,
        LOGMSG,
        MONEYUPDATE,
        INSTANTMESSAGE,
        IMRECVCHAT,
        INVENTORYFOLDERDOWNLOADED,
        NEWWEARABLEKEYS,
        DIALOGBOX
    }

    /// <summary>
    /// What a bot window reports to the tray through OnBotFormEvent.
    /// </summary>
    public enum BotFormEventType
    {
        NAME_CHANGED,
        LOGGEDIN,
        LOGGEDOFF,
        CLOSE
    }

    public enum NetworkEventType
    {
        LOGMSG,
        OFFLINE,
        ONLINE,
        SIM_CHANGED
    }

    /// <summary>
    /// Where a command came from, and so where its replies go.
    /// </summary>
    public enum CommunicationType
    {
        MSN,
        SLInstantMessage,
        UserInterface
    }

    /// <summary>
    /// What to do with a resident once a people search finds the name. SilentFinding is zero, so
    /// an action combined with it is still that action.
    /// </summary>
    public enum PeopleFindAction
    {
        SilentFinding = 0,
        Search,
        BotOwner,
        Name2Key,
        InviteFriend,
        GroupInvite,
        Clone,
        Pay,
        RepeatAnims,
        Teleport
    }

    public enum GroupFindAction
    {
        Join,
        Leave,
        Invite
    }

    /// <summary>
    /// The object an avatar selected last, by clicking it with right.
    /// </summary>
    public class AgentPointsAt
    {
        public LLUUID Avatar;
        public LLUUID Object;
        public LLVector3d objPos;
    }
}
