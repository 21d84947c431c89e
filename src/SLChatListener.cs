/*
 * Two classes of identical shape record where a conversation with the bot is held: either an MSN
 * session, named by its key, or a Second Life instant message session, named by user and session
 * keys. Both public constructors route through Init, which fills the keys for the chosen channel,
 * clears those of the other and marks the listener active.
 */
using libsecondlife;
using GhettoScript;

namespace RenriVex
{
    public class SLChatListener
    {
        public CommunicationType CommForm;
        public LLUUID userkey;
        public LLUUID sessionkey;
        public string msnsessionkey;
        public bool active;

        public SLChatListener(string msnsession)
        {
            Init(CommunicationType.MSN, LLUUID.Zero, LLUUID.Zero, msnsession);
        }

        public SLChatListener(LLUUID ukey, LLUUID session)
        {
            Init(CommunicationType.SLInstantMessage, ukey, session, null);
        }

        /// <summary>
        /// Only the MSN and SLInstantMessage branches set fields; any other type would set CommForm
        /// alone and leave active false. The constructors pass only these two types.
        /// </summary>
        private void Init(CommunicationType commtype, LLUUID ukey, LLUUID session, string msnsession)
        {
            CommForm = commtype;

            if (CommForm == CommunicationType.MSN)
            {
                userkey = LLUUID.Zero;
                sessionkey = LLUUID.Zero;
                msnsessionkey = msnsession;
                active = true;
            }
            else if (CommForm == CommunicationType.SLInstantMessage)
            {
                userkey = ukey;
                sessionkey = session;

                msnsessionkey = null;
                active = true;
            }
        }
    }

    /// <summary>
    /// Same layout and rules as SLChatListener, kept as a separate type.
    /// </summary>
    public class SLDialogListener
    {
        public CommunicationType CommForm;
        public LLUUID userkey;
        public LLUUID sessionkey;
        public string msnsessionkey;
        public bool active;

        public SLDialogListener(string msnsession)
        {
            Init(CommunicationType.MSN, LLUUID.Zero, LLUUID.Zero, msnsession);
        }

        public SLDialogListener(LLUUID ukey, LLUUID session)
        {
            Init(CommunicationType.SLInstantMessage, ukey, session, null);
        }

        private void Init(CommunicationType commtype, LLUUID ukey, LLUUID session, string msnsession)
        {
            CommForm = commtype;

            if (CommForm == CommunicationType.MSN)
            {
                userkey = LLUUID.Zero;
                sessionkey = LLUUID.Zero;
                msnsessionkey = msnsession;
                active = true;
            }
            else if (CommForm == CommunicationType.SLInstantMessage)
            {
                userkey = ukey;
                sessionkey = session;

                msnsessionkey = null;
                active = true;
            }
        }
    }
}
