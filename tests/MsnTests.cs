using System;
using System.Diagnostics;
using System.Threading;
using libsecondlife;
using MsnStandIn;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// The MSN bridge against the stand-in MSN server: the contact's messages run commands, the
    /// replies, local chat and dialogs go back over MSN, a dropped switchboard leaves it, and
    /// logging out closes the bridge. The bridge keeps static state, so one login per process:
    /// everything is in one test.
    /// </summary>
    public class MsnTests : BotTest
    {
        private const string Region = "Default Region";
        private const string Speaker = "Chatty Person";

        private static void BotSends(MsnServer server, string start)
        {
            string body = server.WaitForMessage(delegate(string b) { return b.StartsWith(start); }, 10000);
            Assert.True(body != null, "the bot never sent over MSN: " + start + "\n" + string.Join("\n", server.ReceivedMessages));
        }

        [Fact]
        public void TheBridgeRunsCommandsRelaysChatAndDialogsAndClosesAtLogout()
        {
            Grid.AddAvatar(Region, Speaker, new LLVector3(130, 128, 25));
            Primitive chair = Grid.AddPrim(Region, "Chair", new LLVector3(131, 128, 25), new LLVector3(1, 1, 1), LLUUID.Random());
            MsnServer server = new MsnServer(18630);
            server.Start();
            frmSLBOT form = null;
            try
            {
                // LoginBot's steps, with communication enabled before the login
                form = Ui.Run(delegate
                {
                    frmSLBOT f = Program.NewBot();
                    f.BotConf.ParseFullName(BotName);
                    f.SetBotOwner(Owner);
                    f.BotConf.Communicationenabled = true;
                    return f;
                });
                BeginLogin(form, BotName, "secret");
                Ui.Eventually(delegate { return form.Bot.MSNConnection != null && form.Bot.BotOwnerKey != LLUUID.Zero; }, "the bridge and the owner's key");

                server.SendFromContact("/version");
                BotSends(server, "im running on version 0.705");
                // MSG lengths count UTF-8 bytes, both ways
                server.SendFromContact("/help café");
                BotSends(server, "there is no command café. use \"/help\" to see the commands.");
                server.SendFromContact("/listen");
                BotSends(server, "listening to local chat and dialogs.");
                Grid.Say(Speaker, "hello over there", ChatType.Normal);
                BotSends(server, "(A) " + Speaker + " says: hello over there");
                Grid.ScriptDialog(chair, Owner, "Pick a colour", -5, "Red", "Blue");
                BotSends(server, "[dialog message] from Chair owned by Owner Person");
                server.SendFromContact("/dialogreply 0 Blue");
                Expect("answers the dialog of Chair on channel -5: Blue", 10000);

                // the owner listens by IM too
                OwnerSays("/listen");
                Reply("listening to local chat");

                // the switchboard drops without BYE: its session leaves the bridge and no thread spins
                server.DropSwitchboard();
                Ui.Eventually(delegate { return !form.Bot.MSNConnection.CheckSBSession(MsnServer.SessionId); }, "the dropped session gone");
                TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
                Thread.Sleep(2000);
                Assert.True(Process.GetCurrentProcess().TotalProcessorTime - cpu < TimeSpan.FromSeconds(1), "a thread spins after the drop");

                // the logout disposes the bridge with the server still up, and the program runs on
                Ui.Run(delegate { form.Bot.TurnOffBot(); });
                Ui.Eventually(delegate { return form.Bot.MSNConnection == null; }, "the bridge disposed at logout");

                // back in without the bridge: the MSN listeners are dropped, the owner still hears
                int sent = server.ReceivedMessages.Length;
                Ui.Run(delegate { form.BotConf.Communicationenabled = false; });
                BeginLogin(form, BotName, "secret");
                Ui.Eventually(delegate { return form.CurrentPanel == form.TabBoardPanel; }, "the second login");
                Grid.Say(Speaker, "welcome back", ChatType.Normal);
                Reply("(A) " + Speaker + " says: welcome back");
                Grid.ScriptDialog(chair, Owner, "Again", -5, "Red");
                Reply("[dialog message] from Chair");
                Assert.Single(form.Bot.SLChatListeners);
                Assert.Single(form.Bot.SLDialogListeners);
                Assert.Equal(sent, server.ReceivedMessages.Length);
            }
            finally
            {
                server.Stop();
                if (form != null && form.Bot.MSNConnection != null)
                    form.Bot.MSNConnection.Dispose();
            }
        }
    }
}
