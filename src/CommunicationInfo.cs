/*
 * Data carriers passed between command handling and the chat channels: CommunicationInfo records
 * who sent a command, over which channel and with what text; DialogReplyData holds an object's
 * dialog buttons along with the chat channel and ID to reply on.
 */
using System;
using System.Collections.Generic;
using libsecondlife;
using GhettoScript;

namespace RenriVex
{
    public class CommunicationInfo
    {
        public CommunicationType CommType;
        public LLUUID userkey;
        public LLUUID sessionkey;
        public LocalChatData localchatdata;
        public string msnsessionkey;
        public string message;
        public string fromname;

        /// <summary>
        /// Only the UserInterface type gets explicit empty values here, zero keys and null strings;
        /// every other type leaves the fields at their defaults.
        /// </summary>
        public CommunicationInfo(CommunicationType commtype)
        {
            CommType = commtype;

            if (CommType == CommunicationType.UserInterface)
            {
                userkey = LLUUID.Zero;
                sessionkey = LLUUID.Zero;
                msnsessionkey = null;
                message = null;
                fromname = null;
            }
        }

        /// <summary>
        /// Of its fields only audible is public, so it is the only one that can be read or set from
        /// outside.
        /// </summary>
        public struct LocalChatData
        {
            public ChatAudibleLevel audible;
            private ChatType type;
            private ChatSourceType sourcetype;
            private LLUUID fromid;
            private LLVector3 pos;
        }
    }

    public class DialogReplyData 
    {
        public LLUUID ObjectID = LLUUID.Zero;
        public List<String> Buttons = null;
        public int chatChan = -1;
        public int ID = -1;

        /// <summary>
        /// All four fields are overwritten here, so the -1 and Zero initial values hold only until
        /// the constructor runs.
        /// </summary>
        public DialogReplyData(LLUUID objID, List<String> buttons, int chan, int replyID)
        {
            this.ObjectID = objID;
            this.Buttons = buttons;
            this.chatChan = chan;
            this.ID = replyID;
        }
    }
}
