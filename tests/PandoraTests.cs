using System.Windows.Forms;
using libsecondlife;
using PandoraStandIn;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// Pandora chat against the stand-in service: the bot id is set and the chat enabled in the
    /// Pandora tab, and avatars near the bot (it stands at 128,128,25) get the service's answer.
    /// </summary>
    public class PandoraTests : BotTest
    {
        private const string Near = "Near Person";
        private const string Far = "Far Person";

        [Fact]
        public void NearAvatarsAreAnsweredFarOnesAreNot()
        {
            LLUUID nearKey = Grid.AddResident(Near);
            Grid.AddAvatar("Default Region", Near, new LLVector3(130, 128, 25));
            Grid.AddAvatar("Default Region", Far, new LLVector3(140, 128, 25));
            PandoraServer server = new PandoraServer(18631);
            server.Start();
            try
            {
                frmSLBOT form = LoginBot();
                Ui.Eventually(delegate { return form.Bot.AvatarList.Count == 3; }, "the avatars seen");
                Ui.Run(delegate
                {
                    // as after picking a saved bot on the login panel: its Pandora id is used
                    form.BotConf.PandoraID = "pb41";
                    form.LoadConfig(form.BotConf);
                    Program.rg.AddBot(form.BotConf);
                    Ui.Field<TabControl>(form.TabBoardPanel, "tabControl1").SelectedTab = (TabPage)form.TabBoardPanel.PandoBotTab.Parent;
                    Ui.Field<CheckBox>(form.TabBoardPanel.PandoBotTab, "cbPandoraEnabled").Checked = true;
                });
                Then("Normal on channel 0: You said: hi bot, how are you? 1+1=2 & #1", delegate { Grid.Say(Near, "hi bot, how are you? 1+1=2 & #1", ChatType.Normal); });
                PandoraRequest request = Assert.Single(server.Requests);
                Assert.Equal("pb41", request.BotId);
                Assert.Equal(nearKey.ToString(), request.CustId);
                Assert.Equal("hi bot, how are you? 1+1=2 & #1", request.Input);

                Ui.Run(delegate
                {
                    form.TabBoardPanel.PandoBotTab.tbPandoraBotID.Text = " pb42 ";
                    Ui.Field<Button>(form.TabBoardPanel.PandoBotTab, "btnPandoraBotIDSet").PerformClick();
                });
                Configuration saved = new Configuration();
                saved.Load();
                Assert.Equal("pb42", saved.GetBotConfigs().Find(delegate(BotConfig b) { return b.ToString() == BotName; }).PandoraID);

                Grid.Say(Far, "hello from afar", ChatType.Normal);
                Then("Normal on channel 0: You said: again", delegate { Grid.Say(Near, "again", ChatType.Normal); });
                Assert.Equal("pb42", server.Requests[1].BotId);
                // each answer frees its connection, so the third one comes too
                Then("Normal on channel 0: You said: and again", delegate { Grid.Say(Near, "and again", ChatType.Normal); });
                Assert.Equal(3, server.Requests.Length);
                Assert.Equal(0, Count("hello from afar"));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
