/*
 * Drives the login panel of bot windows. Without the licence, a click saves the bot configuration
 * and then ends at a refusal box, so most tests close that box and read back what was saved
 * through a fresh Configuration. Other tests cover filling the panel from a saved bot, picking the
 * grid, a failed login, reconnecting after a drop, and the tray's owner change for every window.
 */
using System.Windows.Forms;
using libsecondlife;
using Xunit;

namespace RenriVex.Tests
{
    public class StartAndLoginTests : BotTest
    {
        private static frmSLBOT NewWindow()
        {
            // The window is built on the UI thread through Ui.Run, which returns it.
            return Ui.Run(delegate { return Program.NewBot(); });
        }

        private static void ClickLogin(frmSLBOT form, string name, string password, bool remember)
        {
            Ui.Run(delegate
            {
                form.LoginPanel.cbBotName.Text = name;
                form.LoginPanel.tbPassword.Text = password;
                form.LoginPanel.cbRememberPass.Checked = remember;
            });
            // The fields are set and the call waits, but the click is only posted, because it can
            // open a modal box that the caller then closes with Ui.CloseWindow.
            Ui.Post(delegate { form.LoginPanel.btnLogin.PerformClick(); });
        }

        private static BotConfig Saved(string first)
        {
            // A new Configuration loaded from storage shows what the login actually saved, not the
            // in-memory Program.rg.
            Configuration conf = new Configuration();
            conf.Load();
            // Gives null when no saved bot has that first name, which the one-word test relies on.
            return conf.GetBotConfigs().Find(delegate(BotConfig b) { return b.FirstName == first; });
        }

        [Fact]
        public void OneWordNameShowsTheErrorAndSavesNothing()
        {
            frmSLBOT form = NewWindow();
            ClickLogin(form, "Single", "pw", true);
            Assert.StartsWith("Error|", Ui.CloseWindow("MessageBoxForm"));
            Assert.Null(Saved("Single"));
        }

        [Fact]
        public void LoginSavesTheBotThenTheLicenceCheckRefuses()
        {
            frmSLBOT form = NewWindow();
            ClickLogin(form, "Ann Lee", "secret", false);
            Assert.Contains("not allowed", Ui.CloseWindow("MessageBoxForm"));
            // Remember was unticked, so the saved password is empty.
            Assert.Equal("", Saved("Ann").PassWord);
            // The second click has to wait until the panel is enabled again and the first login
            // has finished.
            Ui.Eventually(delegate { return form.LoginPanel.Enabled && !form.LoggingIn; }, "the login panel enabled again");

            // a second try with Remember ticked replaces the saved bot and keeps only the hash
            ClickLogin(form, "Ann Lee", "secret", true);
            Ui.CloseWindow("MessageBoxForm");
            // With Remember ticked, only the MD5 hash of the password is stored. Single shows that
            // the entry was replaced, and the missing "logs in" shows that the licence refused
            // before reaching the grid.
            Assert.Equal(Helpers.MD5("secret"), Saved("Ann").PassWord);
            Assert.Single(Program.rg.GetBotConfigs().FindAll(delegate(BotConfig b) { return b.FirstName == "Ann"; }));
            Assert.DoesNotContain("logs in", string.Join("\n", Grid.Log));
        }

        [Fact]
        public void AnotherNameIsSavedBesideTheFirstWithItsStartLocation()
        {
            frmSLBOT form = NewWindow();
            // The typed start location is saved with the first bot, and the second name gets its
            // own entry.
            Ui.Run(delegate { form.LoginPanel.cbStartLocation.Text = "home"; });
            ClickLogin(form, "Anna Alpha", "pw", false);
            Ui.CloseWindow("MessageBoxForm");
            Ui.Eventually(delegate { return form.LoginPanel.Enabled && !form.LoggingIn; }, "the login panel enabled again");
            ClickLogin(form, "Bert Beta", "pw", false);
            Ui.CloseWindow("MessageBoxForm");
            Assert.Equal("home", Saved("Anna").StartLocation);
            Assert.NotNull(Saved("Bert"));
        }

        [Fact]
        public void PickingASavedBotFillsThePanel()
        {
            // The stored hash, owner, start location and Pandora id given here are what the
            // assertions below expect to see in the panel.
            BotConfig bot = new BotConfig("Cid", "Moe", Helpers.MD5("pw"), "Owner Person", "home", "pandora42");
            bot.GridServer = "Aditi(Beta)";
            Ui.Run(delegate { Program.rg.AddBot(bot); });
            frmSLBOT form = NewWindow();
            Ui.Run(delegate { form.LoginPanel.cbBotName.SelectedItem = bot; });
            Ui.Run(delegate
            {
                Assert.Equal(Helpers.MD5("pw"), form.LoginPanel.tbPassword.Text);
                Assert.True(form.LoginPanel.cbRememberPass.Checked);
                Assert.Equal("home", form.LoginPanel.cbStartLocation.Text);
                // The named grid Aditi(Beta) gives this login address, double slash included.
                Assert.Equal("https://login.aditi.lindenlab.com//cgi-bin/login.cgi", form.Bot.Settings.LOGIN_SERVER);
                Assert.Equal("pandora42", form.TabBoardPanel.PandoBotTab.tbPandoraBotID.Text);
                Assert.Equal("Owner Person", form.TabBoardPanel.tbBotOwner.Text);
            });
        }

        [Fact]
        public void ATypedGridIsWhereTheLoginGoes()
        {
            frmSLBOT form = NewWindow();
            // A typed address without a trailing slash gets "/cgi-bin/login.cgi" appended after
            // one slash.
            Ui.Run(delegate { form.LoginPanel.cbGridServer.Text = "http://127.0.0.1:9000"; });
            ClickLogin(form, "Gil Grid", "pw", false);
            Ui.CloseWindow("MessageBoxForm");
            Ui.Run(delegate { Assert.Equal("http://127.0.0.1:9000/cgi-bin/login.cgi", form.Bot.Settings.LOGIN_SERVER); });
        }

        [Fact]
        public void LoadConfigShowsTheGivenBot()
        {
            BotConfig bot = new BotConfig("Dee", "Dot", Helpers.MD5("pw"), "Other Owner", "home", "pandora7");
            frmSLBOT form = NewWindow();
            Ui.Run(delegate
            {
                // LoadConfig fills the same fields for a bot that was never added to Program.rg.
                form.LoadConfig(bot);
                Assert.Equal(Helpers.MD5("pw"), form.LoginPanel.tbPassword.Text);
                Assert.Equal("home", form.LoginPanel.cbStartLocation.Text);
                Assert.Equal("pandora7", form.TabBoardPanel.PandoBotTab.tbPandoraBotID.Text);
                Assert.Equal("Other Owner", form.TabBoardPanel.tbBotOwner.Text);
            });
        }

        [Fact]
        public void LoginBehindTheLicenceShowsTheTabBoard()
        {
            frmSLBOT form = LoginBot();
            Ui.Eventually(delegate { return form.TabBoardPanel.lblBalance.Text == "L$ 1000"; }, "the balance");
            Ui.Run(delegate
            {
                Assert.Contains("[Test Bot]", form.Text);
                Assert.Equal(Grid.AddResident(Owner), form.Bot.BotOwnerKey);
            });
        }

        [Fact]
        public void AFailedLoginShowsLoginFailed()
        {
            frmSLBOT form = NewWindow();
            // An empty password makes the login fail, and the window stays on the login panel.
            BeginLogin(form, "Test Bot", "");
            Assert.Contains("Login failed", Ui.CloseWindow("MessageBoxForm"));
            Ui.Run(delegate { Assert.Same(form.LoginPanel, form.CurrentPanel); });
        }

        [Fact]
        public void AnUnexpectedDisconnectLogsInAgainAndClosingLogsOut()
        {
            frmSLBOT form = LoginBot();
            Grid.Disconnect(BotName);
            // A second "logs in" entry shows that the bot logged in again after the drop.
            Ui.Eventually(delegate { return Grid.Log.FindAll(delegate(string l) { return l.Contains("logs in"); }).Count == 2; }, "a second login");
            Ui.Run(delegate { form.Close(); });
            Expect("Test Bot: logs out");
        }

        [Fact]
        public void TheTrayChangesTheOwnerOfEveryWindow()
        {
            frmSLBOT first = NewWindow();
            frmSLBOT second = NewWindow();
            // Posted, because the owner change waits on the input box that the test fills in
            // below.
            Ui.Post(Program.ChangeOwnerAllBots);
            Ui.Eventually(delegate { return Program.BotForms.Count > 0 && FindInputBox() != null; }, "the input box");
            Ui.Run(delegate
            {
                frmInputbox box = FindInputBox();
                box.tbBotOwnerChange.Text = "New Owner";
                // Setting DialogResult closes the box that was shown as a dialog, and the change
                // then reaches every window and Program.owner.
                box.DialogResult = DialogResult.OK;
            });
            Ui.Eventually(delegate { return second.TabBoardPanel.tbBotOwner.Text == "New Owner"; }, "the new owner");
            Ui.Run(delegate
            {
                Assert.Equal("New Owner", first.Bot.BotOwner);
                Assert.Equal("New Owner", Program.owner);
            });
        }

        private static frmInputbox FindInputBox()
        {
            // Returns the first open input box, or null so that Eventually keeps polling.
            foreach (Form form in Ui.GetOpenForms())
                if (form is frmInputbox)
                    return (frmInputbox)form;
            return null;
        }
    }
}
