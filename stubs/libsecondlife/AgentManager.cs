// Replacement for the libsecondlife AgentManager: the bot's own avatar. What it does goes to the
// stand-in grid; the grid's messages, chat, dialogs and money replies come back as its events.
using System;
using System.Collections.Generic;
using libsecondlife.Utilities;

namespace libsecondlife
{
    public class AgentManager
    {
        public delegate void InstantMessageCallback(InstantMessage im, Simulator simulator);
        public delegate void ChatCallback(string message, ChatAudibleLevel audible, ChatType type, ChatSourceType sourceType, string fromName, LLUUID id, LLUUID ownerid, LLVector3 position);
        public delegate void ScriptDialogCallback(string message, string objectName, LLUUID imageID, LLUUID objectID, string firstName, string lastName, int chatChannel, List<string> buttons);
        public delegate void ScriptQuestionCallback(Simulator simulator, LLUUID taskID, LLUUID itemID, string objectName, string objectOwner, ScriptPermission questions);
        public delegate void BalanceCallback(int balance);
        public delegate void MoneyBalanceReplyCallback(LLUUID transactionID, bool success, int balance, int metersCredited, int metersCommitted, string description);

        public event InstantMessageCallback OnInstantMessage;
        public event ChatCallback OnChat;
        public event ScriptDialogCallback OnScriptDialog;
        public event ScriptQuestionCallback OnScriptQuestion;
        public event BalanceCallback OnBalanceUpdated;
        public event MoneyBalanceReplyCallback OnMoneyBalanceReplyReceived;

        /// <summary>The avatar's movement controls; each change goes to the grid as an update.</summary>
        public class AgentMovement
        {
            private readonly AgentManager agent;
            private bool atPos, atNeg, fly;

            internal AgentMovement(AgentManager agent)
            {
                this.agent = agent;
            }

            public bool AtPos
            {
                get { return atPos; }
                set { atPos = value; agent.Ask(value ? "walks forward" : "stops walking forward"); }
            }

            public bool AtNeg
            {
                get { return atNeg; }
                set { atNeg = value; agent.Ask(value ? "walks backward" : "stops walking backward"); }
            }

            public bool Fly
            {
                get { return fly; }
                set { fly = value; agent.Ask(value ? "flies" : "lands"); }
            }

            public void Shoot(LLVector3 target)
            {
                agent.Ask("shoots at " + target);
            }

            /// <summary>Turns the avatar to a heading in radians (0 is east, counter-clockwise).</summary>
            public void UpdateFromHeading(double heading, bool reliable)
            {
                agent.Ask("turns to heading " + Math.Round(heading * 180 / Math.PI) + " degrees");
            }
        }

        public AgentMovement Movement;
        public LLUUID AgentID = LLUUID.Zero;
        public LLUUID SessionID = LLUUID.Zero;
        public string FirstName = "", LastName = "";
        public LLVector3 SimPosition;
        public uint SittingOn;
        public int Balance;

        private readonly SecondLife client;

        public AgentManager(SecondLife client)
        {
            this.client = client;
            Movement = new AgentMovement(this);
        }

        public string Name
        {
            get { return FirstName + " " + LastName; }
        }

        private StandInGrid Grid
        {
            get { return StandInGrid.Current; }
        }

        internal void Ask(string what)
        {
            if (client.Network.Connected)
                Grid.Record(client.Network, what);
        }

        public void Chat(string message, int channel, ChatType type)
        {
            if (client.Network.Connected)
                Grid.Chat(client.Network, message, channel, type);
        }

        public void InstantMessage(LLUUID target, string message)
        {
            InstantMessage(target, message, LLUUID.Random());
        }

        public void InstantMessage(LLUUID target, string message, LLUUID session)
        {
            InstantMessage(Name, target, message, session, InstantMessageDialog.MessageFromAgent, InstantMessageOnline.Online, SimPosition, LLUUID.Zero, new byte[0]);
        }

        public void InstantMessage(string fromName, LLUUID target, string message, LLUUID session, InstantMessageDialog dialog, InstantMessageOnline offline, LLVector3 position, LLUUID regionID, byte[] binaryBucket)
        {
            // Only target, message, session and dialog reach the grid. fromName, offline,
            // position, regionID and binaryBucket are ignored, whereas the real library sends them
            // in the message packet.
            if (client.Network.Connected)
                Grid.InstantMessage(client.Network, target, message, session, dialog);
        }

        public void InstantMessageGroup(LLUUID group, string message)
        {
            Ask("says to group " + Grid.GroupName(group) + ": " + message);
        }

        public void RequestBalance()
        {
            // The server is never asked. The reply carries the locally held Balance, raised later
            // through client.Network.Post.
            if (client.Network.Connected)
                client.Network.Post(delegate { RaiseMoneyBalance(Balance); });
        }

        public void GiveMoney(LLUUID target, int amount, string description, MoneyTransactionType type, TransactionFlags flags)
        {
            if (client.Network.Connected)
                Grid.GiveMoney(client.Network, target, amount, type);
        }

        public void Teleport(string simName, LLVector3 position)
        {
            if (client.Network.Connected)
                Grid.Teleport(client.Network, simName, position);
        }

        public void TeleportLureRespond(LLUUID requesterID, bool accept)
        {
            Ask((accept ? "accepts" : "declines") + " the teleport offer of " + Grid.NameOf(requesterID));
        }

        public void AutoPilot(ulong globalX, ulong globalY, float z)
        {
            if (client.Network.Connected)
                Grid.AutoPilot(client.Network, globalX, globalY, z);
        }

        public void AutoPilotCancel()
        {
            if (client.Network.Connected)
                Grid.AutoPilotCancel(client.Network);
        }

        public void RequestSit(LLUUID target, LLVector3 offset)
        {
            // The offset is not passed on, unlike the real library, which sends it with the sit
            // request.
            if (client.Network.Connected)
                Grid.RequestSit(client.Network, target);
        }

        public void Sit()
        {
            if (client.Network.Connected)
                Grid.Sit(client.Network);
        }

        public void Stand()
        {
            if (client.Network.Connected)
                Grid.Stand(client.Network);
        }

        public void Touch(uint localID)
        {
            if (client.Network.Connected)
                Grid.Touch(client.Network, localID);
        }

        public void LookAtEffect(LLUUID sourceAvatar, LLUUID targetObject, LLVector3d globalOffset, LookAtType type, LLUUID effectID)
        {
            // Only the target's name is recorded. The source, offset, look type and effect ID are
            // ignored.
            Ask("looks at " + Grid.NameOf(targetObject));
        }

        public void AnimationStart(LLUUID animation)
        {
            Ask("starts animation " + Grid.NameOf(animation));
        }

        public void AnimationStop(LLUUID animation)
        {
            Ask("stops animation " + Grid.NameOf(animation));
        }

        public void ScriptQuestionReply(Simulator simulator, LLUUID itemID, LLUUID taskID, ScriptPermission permissions)
        {
            Ask("grants " + permissions + " to " + Grid.NameOf(taskID));
        }

        internal void RaiseInstantMessage(InstantMessage im)
        {
            if (OnInstantMessage != null) OnInstantMessage(im, client.Network.CurrentSim);
        }

        internal void RaiseChat(string message, ChatType type, ChatSourceType source, string fromName, LLUUID id, LLVector3 position)
        {
            // Audibility is always Fully, and the owner is given as the speaker's own id. The real
            // library takes both from the chat packet.
            if (OnChat != null) OnChat(message, ChatAudibleLevel.Fully, type, source, fromName, id, id, position);
        }

        internal void RaiseScriptDialog(string message, string objectName, LLUUID objectID, string firstName, string lastName, int channel, List<string> buttons)
        {
            // The image ID is always zero here instead of the one the dialog names.
            if (OnScriptDialog != null) OnScriptDialog(message, objectName, LLUUID.Zero, objectID, firstName, lastName, channel, buttons);
        }

        internal void RaiseScriptQuestion(LLUUID taskID, LLUUID itemID, string objectName, string objectOwner, ScriptPermission questions)
        {
            if (OnScriptQuestion != null) OnScriptQuestion(client.Network.CurrentSim, taskID, itemID, objectName, objectOwner, questions);
        }

        internal void RaiseMoneyBalance(int balance)
        {
            Balance = balance;
            // The transaction ID is random, success is always true, both meter amounts are zero
            // and the description is empty. The real library fills these from the server's reply.
            if (OnMoneyBalanceReplyReceived != null) OnMoneyBalanceReplyReceived(LLUUID.Random(), true, balance, 0, 0, "");
        }

        internal void RaiseBalance(int balance)
        {
            Balance = balance;
            if (OnBalanceUpdated != null) OnBalanceUpdated(balance);
        }
    }
}
