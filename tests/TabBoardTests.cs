/*
 * Drives a logged-in bot's tab board through its controls the way a user would, against the grid
 * set up in Grid, and checks what the bot shows and what it sends. Each test seeds Grid first and
 * then calls LoginOnPage, which creates the form, picks a page of tabControl1 before login begins,
 * and waits for the tab board to become the current panel. Controls are reached by field name with
 * Ui.Field and touched inside Ui.Run delegates. Ui.Eventually polls for results that arrive later.
 * Expect and Then name bot actions such as "Test Bot: Normal on channel 0: hello world" that a
 * step must produce.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using libsecondlife;
using RenriVex.Forms.SLBot.Tabs.Movement;
using RenriVex.Tabs.Communication;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// The tabs of a logged-in bot, driven as their user drives them.
    /// </summary>
    public class TabBoardTests : BotTest
    {
        /// <summary>
        /// Set by LoginOnPage or, in some tests, left unset. The helpers below read it, so they
        /// only work after a login has begun.
        /// </summary>
        private frmSLBOT form;

        /// <summary>Logs the bot in with the page of that index open.</summary>
        private void LoginOnPage(int page)
        {
            // The form is created in one Run and configured in a second, both before BeginLogin,
            // so the owner and the starting page are in place when login starts.
            form = Ui.Run(delegate { return Program.NewBot(); });
            Ui.Run(delegate
            {
                form.BotConf.ParseFullName(BotName);
                form.SetBotOwner(Owner);
                // Choosing the page before login makes the board open on it. The tests pass 1
                // before using CommTab, 2 before InvTab and 4 before MoveTab.
                Ui.Field<TabControl>(form.TabBoardPanel, "tabControl1").SelectedIndex = page;
            });
            BeginLogin(form, BotName, "secret");
            // The tab board becoming the current panel is the sign that login went through. The
            // string names what was awaited.
            Ui.Eventually(delegate { return form.CurrentPanel == form.TabBoardPanel; }, "the tab board");
        }

        /// <summary>
        /// The communication tab's strip. Session buttons are looked up in its Items and counted
        /// there.
        /// </summary>
        private ToolStrip CommStrip
        {
            get { return Ui.Field<ToolStrip>(form.TabBoardPanel.CommTab, "toolStrip1"); }
        }

        /// <summary>
        /// Matches on the button text, so "Friend One" finds "[IM] Friend One". It returns null
        /// when no such session is open, which lets tests both wait for a session and check that
        /// one is gone.
        /// </summary>
        private ToolStripItem SessionButton(string name)
        {
            foreach (ToolStripItem item in CommStrip.Items)
                if (item.Text == "[IM] " + name)
                    return item;
            return null;
        }

        /// <summary>
        /// Fills the input and clicks Send in one Run. The tests show the text goes to whichever
        /// view is open, an IM session or local chat.
        /// </summary>
        private void Send(string text)
        {
            Ui.Run(delegate
            {
                Ui.Field<TextBox>(form.TabBoardPanel.CommTab, "tbChatInput").Text = text;
                Ui.Field<Button>(form.TabBoardPanel.CommTab, "btnSendChat").PerformClick();
            });
        }

        [Fact]
        public void FriendsShowWithNamesAndOnlineStateMutesShowAndAnIMReachesTheFriend()
        {
            // Seeded before login so the friend and mute lists come with the login. The friend
            // starts offline.
            Grid.AddFriend("Friend One", false);
            Grid.AddMute("Muted Person");
            LoginOnPage(1);
            CommunicationFriends friends = Ui.Run(delegate { return Ui.Field<CommunicationFriends>(form.TabBoardPanel.CommTab, "CommunicationFriendsObject"); });
            ListView list = Ui.Run(delegate { return Ui.Field<ListView>(friends, "Friendlist"); });
            Ui.Eventually(delegate { return list.Items.Count == 1 && list.Items[0].Text == "Friend One"; }, "the friend's name");
            // An offline friend shows image 0. After SetFriendOnline the test waits for image 1
            // and a bold font.
            Ui.Run(delegate { Assert.Equal(0, list.Items[0].ImageIndex); });
            Grid.SetFriendOnline("Friend One", true);
            Ui.Eventually(delegate { return list.Items[0].ImageIndex == 1 && list.Items[0].Font.Bold; }, "the friend online");
            // The mute download is confirmed before the mute view is read.
            Expect("confirms the download");
            Ui.Run(delegate
            {
                // Switching to the mute view and back leaves the friends view shown for the IM
                // step.
                Ui.Field<ToolStripButton>(friends, "btnMuteList").PerformClick();
                ListView mutes = Ui.Field<ListView>(friends, "MuteList");
                Assert.Equal("Muted Person", mutes.Items[0].Text);
                Ui.Field<ToolStripButton>(friends, "btnFriends").PerformClick();
            });

            Ui.Run(delegate
            {
                list.Items[0].Selected = true;
                // The friend must be selected first, since the strip's first button acts on the
                // selection to open the IM session.
                Ui.Field<ToolStrip>(friends, "toolStrip2").Items[0].PerformClick();
            });
            Ui.Eventually(delegate { return SessionButton("Friend One") != null; }, "the IM session");
            Send("hello friend");
            Expect("Test Bot: MessageFromAgent to Friend One: hello friend");
        }

        [Fact]
        public void IncomingIMsOpenSessionsAndClosingOneShowsAnother()
        {
            LoginOnPage(1);
            // An IM with no open session opens one. Its button turns red because that session is
            // not the one shown.
            Grid.SendIM("Friend One", BotName, "hi there", InstantMessageDialog.MessageFromAgent);
            Ui.Eventually(delegate { return SessionButton("Friend One") != null && SessionButton("Friend One").ForeColor == Color.Red; }, "a flashing session");
            Grid.SendIM("Friend Two", BotName, "yo", InstantMessageDialog.MessageFromAgent);
            Ui.Eventually(delegate { return SessionButton("Friend Two") != null; }, "a second session");
            // A second message from an existing sender must go to its session, not open another.
            Grid.SendIM("Friend One", BotName, "still here", InstantMessageDialog.MessageFromAgent);
            // There is nothing to poll for here, so a fixed pause gives the third IM time to be
            // handled before the count is checked.
            System.Threading.Thread.Sleep(300);
            Ui.Run(delegate
            {
                // The count holds only if Friend One's second message added no new button. A
                // duplicate session would raise it to seven.
                Assert.Equal(6, CommStrip.Items.Count);
                SessionButton("Friend Two").PerformClick();
                // The content panel's first control is the view in front, which is now Friend
                // Two's IM panel after the click.
                CommunicationIMPanel panel = (CommunicationIMPanel)Ui.Field<ToolStripContainer>(form.TabBoardPanel.CommTab, "toolStripContainer1").ContentPanel.Controls[0];
                Assert.Contains("Friend Two: yo", panel.MessageTextBox.Text);
                // Closing the IM panel removes its button and brings local chat back into view.
                Ui.Field<Button>(panel, "btnClose").PerformClick();
                Control shown = Ui.Field<ToolStripContainer>(form.TabBoardPanel.CommTab, "toolStripContainer1").ContentPanel.Controls[0];
                Assert.IsType<CommunicationChatPanel>(shown);
                Assert.Null(SessionButton("Friend Two"));
            });
        }

        [Fact]
        public void LocalChatIsSentAndShown()
        {
            LoginOnPage(1);
            ToolStripButton local = Ui.Run(delegate { return Ui.Field<ToolStripButton>(form.TabBoardPanel.CommTab, "tsbLocalChat"); });
            Grid.Say("Other Person", "hey there", ChatType.Normal);
            // Chat from another avatar turns the Local button red while local chat is not the view
            // shown.
            Ui.Eventually(delegate { return local.ForeColor == Color.Red; }, "the Local button red while another view is shown");
            Ui.Run(delegate
            {
                local.PerformClick();
                // Bringing local chat into view sets the button back to black.
                Assert.Equal(Color.Black, local.ForeColor);
            });
            Send("hello world");
            Expect("Test Bot: Normal on channel 0: hello world");
            Ui.Run(delegate
            {
                CommunicationChatPanel chat = (CommunicationChatPanel)Ui.Field<ToolStripContainer>(form.TabBoardPanel.CommTab, "toolStripContainer1").ContentPanel.Controls[0];
                // Type and channel are read from the chat panel when sending, so the next message
                // goes out as a whisper on channel 7.
                Ui.Field<ComboBox>(chat, "cbChatType").SelectedItem = ChatType.Whisper;
                Ui.Field<NumericUpDown>(chat, "nudChannel").Value = 7;
            });
            Send("psst");
            Expect("Test Bot: Whisper on channel 7: psst");
            // The log must hold both the bot's own line and the one heard earlier, each with the
            // "(Avatar)" prefix.
            Ui.Eventually(delegate
            {
                Control shown = Ui.Field<ToolStripContainer>(form.TabBoardPanel.CommTab, "toolStripContainer1").ContentPanel.Controls[0];
                string text = ((CommunicationChatPanel)shown).MessageTextBox.Text;
                return text.Contains("(Avatar) Test Bot says: hello world") && text.Contains("(Avatar) Other Person says: hey there");
            }, "the chat log");
        }

        [Fact]
        public void TheInventoryTreeFillsAndAFolderShowsItsItems()
        {
            // Folder and items exist before login. The shirt is worn so that the item list can
            // mark it.
            LLUUID clothes = Grid.AddFolder(Grid.RootFolder.UUID, "Clothes", AssetType.Clothing);
            LLUUID shirt = Grid.AddItem(clothes, "Red Shirt", AssetType.Clothing, WearableType.Shirt);
            Grid.AddItem(clothes, "Blue Pants", AssetType.Clothing, WearableType.Pants);
            Grid.Wear(shirt);
            LoginOnPage(2);
            TreeView tree = Ui.Run(delegate { return Ui.Field<TreeView>(form.TabBoardPanel.InvTab, "treeView1"); });
            ListView list = Ui.Run(delegate { return Ui.Field<ListView>(form.TabBoardPanel.InvTab, "listView1"); });
            // Tree nodes are keyed by the UUID's string. The folder appears as a child of the
            // single root node once its contents arrive.
            Ui.Eventually(delegate { return tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.ContainsKey(clothes.ToString()); }, "the folder tree");
            // Selecting the folder's node is what fills the list with that folder's items.
            Ui.Run(delegate { tree.SelectedNode = tree.Nodes[0].Nodes[clothes.ToString()]; });
            Ui.Eventually(delegate { return list.Items.Count == 2; }, "the folder's items");
            // With two items, 1 minus the shirt's index gives the other item: the shirt at 0 gives
            // 1, and at 1 gives 0. Only the worn shirt may be bold.
            Ui.Eventually(delegate { return list.Items[shirt.ToString()].Font.Bold && !list.Items[1 - list.Items.IndexOfKey(shirt.ToString())].Font.Bold; }, "the worn item in bold");

            // Then pairs the expected action with the step that triggers it.
            Then("wears the outfit Clothes", delegate { Ui.Run(delegate { Ui.Field<ToolStripMenuItem>(form.TabBoardPanel.InvTab, "wearFolderToolStripMenuItem").PerformClick(); }); });
            // Posted rather than run, so that the test can go on to answer the confirmation box
            // the click opens.
            Ui.Post(delegate { Ui.Field<ToolStripMenuItem>(form.TabBoardPanel.InvTab, "deleteFolderToolStripMenuItem").PerformClick(); });
            Ui.ClickMessageBoxButton("Yes");
            Expect("Test Bot: deletes folder Clothes");
            // Deleting removes the folder's node and also empties the item list it filled.
            Ui.Eventually(delegate { return !tree.Nodes[0].Nodes.ContainsKey(clothes.ToString()) && list.Items.Count == 0; }, "the deleted folder gone from the tree and the list");
        }

        [Fact]
        public void AFolderReplyBeforeAnyClickIsIgnored()
        {
            frmSLBOT fresh = Ui.Run(delegate { return Program.NewBot(); });
            // A folder reply reaching a form that never logged in or clicked a folder must not
            // throw. Any exception fails the test.
            Ui.Run(delegate { fresh.TabBoardPanel.InvTab.ProcessReceivedFolder(Grid.RootFolder); });
        }

        [Fact]
        public void TheFolderMenuBeforeAnyFolderIsSelectedDoesNothing()
        {
            LoginOnPage(2);
            Ui.Run(delegate
            {
                // With no folder selected, both menu items must return without error.
                Ui.Field<ToolStripMenuItem>(form.TabBoardPanel.InvTab, "wearFolderToolStripMenuItem").PerformClick();
                Ui.Field<ToolStripMenuItem>(form.TabBoardPanel.InvTab, "deleteFolderToolStripMenuItem").PerformClick();
            });
        }

        [Fact]
        public void AnEmptyMuteListIsConfirmed()
        {
            LoginOnPage(1);
            // Even with no mutes seeded, the download is still confirmed.
            Expect("confirms the download");
        }

        [Fact]
        public void AMuteListLongerThanOnePacketIsReadWhole()
        {
            // Thirty names, more than one reply holds by the test's name, so the list must be read
            // across all of them, in order.
            for (int i = 0; i < 30; i++)
                Grid.AddMute("Muted Resident" + i);
            LoginOnPage(1);
            Expect("confirms the download");
            Ui.Run(delegate
            {
                ListView mutes = Ui.Field<ListView>(Ui.Field<CommunicationFriends>(form.TabBoardPanel.CommTab, "CommunicationFriendsObject"), "MuteList");
                Assert.Equal(30, mutes.Items.Count);
                for (int i = 0; i < 30; i++)
                    Assert.Equal("Muted Resident" + i, mutes.Items[i].Text);
            });
        }

        [Fact]
        public void SetMasterLooksTheOwnerUp()
        {
            // The resident is known to the grid, so the lookup can return its key.
            LLUUID other = Grid.AddResident("Other Owner");
            LoginOnPage(0);
            Ui.Run(delegate
            {
                form.TabBoardPanel.tbBotOwner.Text = "Other Owner";
                Ui.Field<Button>(form.TabBoardPanel, "btnSetMaster").PerformClick();
            });
            // Both the key and the stored owner name change only once the lookup answers.
            Ui.Eventually(delegate { return form.Bot.BotOwnerKey == other && form.BotConf.BotOwner == "Other Owner"; }, "the owner's key");
            Ui.Run(delegate
            {
                form.TabBoardPanel.tbBotOwner.Text = "Nobody Here";
                Ui.Field<Button>(form.TabBoardPanel, "btnSetMaster").PerformClick();
            });
            // An unknown name raises a message box. CloseWindow closes it and returns its text.
            Assert.Contains("Master Nobody Here not found.", Ui.CloseWindow("MessageBoxForm"));
            // A failed lookup leaves the owner key zero rather than keeping the previous owner's
            // key.
            Ui.Run(delegate { Assert.Equal(LLUUID.Zero, form.Bot.BotOwnerKey); });
        }

        [Fact]
        public void ACompassClickTurnsTheBot()
        {
            LoginOnPage(4);
            Then("turns to heading 0 degrees", delegate
            {
                Ui.Run(delegate
                {
                    RotationCompass compass = Ui.Field<RotationCompass>(form.TabBoardPanel.MoveTab, "RCdirection");
                    // a click right of the centre is a heading of 90 degrees: east
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, compass.Width / 2 + 20, compass.Height / 2, 0);
                    // OnMouseUp is protected, so it is called through reflection to deliver the
                    // release at that point.
                    typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(compass, new object[] { click });
                });
            });
            Ui.Run(delegate { Assert.Equal(90, form.Bot.BotRotation); });
        }

        [Fact]
        public void TheMovementTabShowsTheForwardButton()
        {
            // A form that never logged in, so the movement tab's layout is checked as built.
            frmSLBOT fresh = Ui.Run(delegate { return Program.NewBot(); });
            Ui.Run(delegate
            {
                MoveControl forward = Ui.Field<MoveControl>(fresh.TabBoardPanel.MoveTab, "MCForward");
                Assert.Same(fresh.TabBoardPanel.MoveTab, forward.Parent);
                // The forward control holds a Button as its first child.
                Assert.IsType<Button>(forward.Controls[0]);
            });
        }
    }
}
