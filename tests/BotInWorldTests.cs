using System.Collections.Generic;
using libsecondlife;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// The bot in world, behind the licence: the owner's chat lines, instant messages, dialogs
    /// and the commands, run as the owner runs them, read from what the grid recorded.
    /// </summary>
    public class BotInWorldTests : BotTest
    {
        /// <summary>
        /// Every avatar and the chair are placed in this region, and the bot's replies quote its
        /// name, as in "teleports to Default Region &lt;130, 128, 25&gt;".
        /// </summary>
        private const string Region = "Default Region";
        /// <summary>
        /// The only prim in the region when a test starts. The tests point at it, sit on it, touch
        /// it, pay it and delete it.
        /// </summary>
        private readonly Primitive chair;
        /// <summary>
        /// Not readonly: the inventory test logs out and replaces it with a second window.
        /// </summary>
        private frmSLBOT form;

        /// <summary>
        /// The owner and the chair are added before login, so the bot finds them on arrival; the
        /// owner stands at &lt;130, 128, 25&gt;, which later replies quote back.
        /// </summary>
        public BotInWorldTests()
        {
            Grid.AddAvatar(Region, Owner, new LLVector3(130, 128, 25));
            chair = Grid.AddPrim(Region, "Chair", new LLVector3(131, 128, 25), new LLVector3(1, 1, 1), LLUUID.Random());
            form = LoginBot();
            // Waits for one prim and two avatars in the bot's own lists, so no test starts before
            // the bot has seen the region.
            Ui.Eventually(delegate { return form.Bot.SimPrims[form.Bot.Network.CurrentSim].Count == 1 && form.Bot.AvatarList.Count == 2; }, "the region seen");
        }

        /// <summary>
        /// Commands that work on "here" or "this" use the owner's selection, so this must run
        /// before them; the wait on AgentsPointingAt makes sure the bot has recorded the pointing
        /// first.
        /// </summary>
        private void OwnerPointsAtChair()
        {
            Grid.PointAt(Owner, chair.ID);
            Ui.Eventually(delegate { return form.Bot.AgentsPointingAt.Count == 1; }, "the selection seen");
        }

        [Fact]
        public void TheOwnersChatLinesMoveTheBot()
        {
            // "sit here test" and "click here test" below act on the chair, which they find
            // through this selection.
            OwnerPointsAtChair();
            // Each row is an owner's chat line and the log text it must add. The rows run in
            // order, so "stand up test" comes after the bot has sat down, and "shoot me test" aims
            // at the owner's position <130, 128, 25>.
            string[,] lines = {
                { "come here test", "teleports to Default Region <130, 128, 25>" },
                { "look at me test", "looks at Owner Person" },
                { "shoot me test", "shoots at <130, 128, 25>" },
                { "sit here test", "sits on Chair" },
                { "stand up test", "stands up" },
                { "click here test", "touches Chair" },
                { "test fly", "flies" },
                { "test land", "lands" },
                { "fixlook test", "asks for its worn items" },
            };
            for (int i = 0; i < lines.GetLength(0); i++)
            {
                // Then counts the text first and waits for one more match, so a text already in
                // the log cannot satisfy the wait. The delegate runs inside Then, before i moves
                // on.
                Then("Test Bot: " + lines[i, 1], delegate { Grid.Say(Owner, lines[i, 0], ChatType.Normal); });
            }
            // Following is checked through the bot's botfollow flag, because these lines are not
            // looked for in the log.
            Grid.Say(Owner, "follow me test", ChatType.Normal);
            Ui.Eventually(delegate { return form.Bot.botfollow.enabled; }, "following");
            Grid.Say(Owner, "stop following me test", ChatType.Normal);
            Ui.Eventually(delegate { return !form.Bot.botfollow.enabled; }, "not following");
            // a stranger's line is not obeyed
            Grid.AddAvatar(Region, "Some Stranger", new LLVector3(120, 120, 25));
            // The stranger speaks first. The owner's later "test land" makes the second "lands",
            // after the one from the table, and only then is "flies" counted; it must still be the
            // table's single one.
            Grid.Say("Some Stranger", "test fly", ChatType.Normal);
            Grid.Say(Owner, "test land", ChatType.Normal);
            Ui.Eventually(delegate { return Count("lands") == 2; }, "the owner's line after the stranger's");
            Assert.Equal(1, Count("flies"));
        }

        [Fact]
        public void OffersAreTakenFromTheOwnerOnly()
        {
            // Each kind of offer comes first from the owner, who is accepted, and then from the
            // stranger, who is declined. Each Expect waits for its own log text before the next
            // offer is sent.
            Grid.SendIM(Owner, BotName, "join us", InstantMessageDialog.GroupInvitation);
            Expect("GroupInvitationAccept to Owner Person");
            Grid.SendIM("Some Stranger", BotName, "join us", InstantMessageDialog.GroupInvitation);
            Expect("GroupInvitationDecline to Some Stranger");
            Grid.SendIM(Owner, BotName, "", InstantMessageDialog.FriendshipOffered);
            Expect("accepts the friendship of Owner Person");
            Grid.SendIM("Some Stranger", BotName, "", InstantMessageDialog.FriendshipOffered);
            Expect("declines the friendship of Some Stranger");
            Grid.SendIM(Owner, BotName, "", InstantMessageDialog.RequestTeleport);
            Expect("accepts the teleport offer of Owner Person");
            Grid.SendIM("Some Stranger", BotName, "", InstantMessageDialog.RequestTeleport);
            Expect("declines the teleport offer of Some Stranger");
        }

        [Fact]
        public void InventoryOffersAreDeclinedWhileBusy()
        {
            // While the bot is not busy, even a stranger's object offer is taken.
            Grid.SendIM("Some Stranger", BotName, "a box", InstantMessageDialog.TaskInventoryOffered);
            Expect("TaskInventoryAccepted to Some Stranger");
            OwnerSays("/busy");
            Reply("setting busymode to True");
            // Waiting for the busy animation means busy mode is in place before the second offer
            // arrives.
            Expect("starts animation");
            Grid.SendIM("Some Stranger", BotName, "a box", InstantMessageDialog.TaskInventoryOffered);
            Expect("TaskInventoryDeclined to Some Stranger");
        }

        [Fact]
        public void OwnerAndOwnersObjectsRunCommandsOthersDont()
        {
            // The stranger's agent message comes first. The owner's name with the
            // MessageFromObject dialog stands for one of the owner's objects, which may run
            // commands. By the time the version reply reaches the owner, any answer to the
            // stranger would already be in the log.
            Grid.SendIM("Some Stranger", BotName, "/version", InstantMessageDialog.MessageFromAgent);
            Grid.SendIM(Owner, BotName, "/version", InstantMessageDialog.MessageFromObject);
            Reply("im running on version 0.705");
            Assert.Equal(0, Count("to Some Stranger"));
        }

        [Fact]
        public void CloneAsksConsentAndFollowsTheAnswer()
        {
            Grid.AddResident("Model Person");
            // An all-zero visual-parameter array except index 33. The bot should report height
            // 2.03 when it copies this shape.
            byte[] shape = new byte[218];
            shape[33] = 255; // the tallest
            Grid.SendAppearance("Model Person", shape, new byte[4]);
            OwnerSays("/clone Model Person");
            // Before copying, the bot asks the model by instant message.
            Expect("MessageFromAgent to Model Person: Hello Model Person");
            // An answer that is not the accept phrase counts as a refusal, and no appearance is
            // set.
            Grid.SendIM("Model Person", BotName, "idc", InstantMessageDialog.MessageFromAgent);
            Reply("Model Person declined the clone request");
            Assert.Equal(0, Count("sets its appearance"));
            OwnerSays("/clone Model Person");
            // Counts the greetings instead of using Expect, because Expect would be satisfied by
            // the first request's greeting.
            Ui.Eventually(delegate { return Count("Hello Model Person") == 2; }, "a second request");
            Grid.SendIM("Model Person", BotName, "I Accept Clone", InstantMessageDialog.MessageFromAgent);
            Reply("Model Person accepted the clone request");
            Expect("sets its appearance, height 2.03");
            // With force, the test waits only for a second appearance line and sends no answer
            // from the model.
            OwnerSays("/clone Model Person force");
            Ui.Eventually(delegate { return Count("sets its appearance") == 2; }, "a forced clone");
        }

        [Fact]
        public void DialogsAreRelayedAndAnsweredAndAnimationsGranted()
        {
            OwnerSays("/listen");
            Reply("listening");
            // A dialog from the chair on channel -5 with two buttons. The bot relays it to the
            // owner with an ID, here 0, which /dialogreply then uses.
            Grid.ScriptDialog(chair, Owner, "Pick a colour", -5, "Red", "Blue");
            Expect("reply ID: 0");
            OwnerSays("/dialogreply 0 Green");
            Reply("has no option Green");
            // The lower-case "blue" is accepted, but the answer sent on the channel uses the
            // button's own text, "Blue".
            OwnerSays("/dialogreply 0 blue");
            Expect("answers the dialog of Chair on channel -5: Blue");
            // Once answered, dialog 0 is gone, so a second answer is refused.
            OwnerSays("/dialogreply 0 Blue");
            Reply("there is no dialog 0");
            Grid.Say(Owner, "hello there", ChatType.Shout);
            Reply("(A) Owner Person " + "shouts" + ": hello there");
            OwnerSays("/stoplisten");
            Reply("listening stopped.");
            // listening again relays each dialog once: /stoplisten dropped the dialog listener too
            OwnerSays("/listen");
            // Counts to two because the first /listen's log line is still in the log.
            Ui.Eventually(delegate { return Count("listening to local chat") == 2; }, "listening again");
            Grid.ScriptDialog(chair, Owner, "Pick a shape", -5, "Round");
            // The shout after the dialog acts as a marker. Once its relay is seen, the dialog has
            // been handled, and counting "Pick a shape" once shows it was relayed only once.
            Grid.Say(Owner, "after the dialog", ChatType.Shout);
            Reply("shouts: after the dialog");
            Assert.Equal(1, Count("Pick a shape"));
            // Debit is asked first. By the time the animation grant is seen, a Debit grant would
            // already be in the log, yet none may be.
            Grid.ScriptQuestion(chair, Owner, ScriptPermission.Debit);
            Grid.ScriptQuestion(chair, Owner, ScriptPermission.TriggerAnimation);
            Expect("grants TriggerAnimation to Chair");
            Assert.Equal(0, Count("grants Debit"));
        }

        [Fact]
        public void FollowWalksTowardsTheFollowedAvatar()
        {
            Grid.AddAvatar(Region, "Far Friend", new LLVector3(140, 128, 25));
            // Waits until the bot sees three avatars, since /follow looks the name up among nearby
            // avatars.
            Ui.Eventually(delegate { return form.Bot.AvatarList.Count == 3; }, "the friend seen");
            OwnerSays("/follow Far Friend");
            Reply("Started following Far Friend.");
            // the first walk, right after login, goes to where the avatar stands
            Expect("walks by auto-pilot to");
            // Find returns the first matching line, so this checks that the very first walk went
            // to the friend's starting position.
            Assert.EndsWith("walks by auto-pilot to <140, 128, 25>", Grid.Log.Find(delegate(string line) { return line.Contains("walks by auto-pilot"); }));
            // Moving the friend must produce a new walk to the new spot, <150, 128, 25>.
            Grid.MoveAvatar("Far Friend", new LLVector3(150, 128, 25));
            Expect("walks by auto-pilot to <150, 128, 25>");
            OwnerSays("/follow Nobody Here");
            Reply("Couldnt find Nobody Here nearby.");
            OwnerSays("/stopfollow");
            Reply("Command sent.");
        }

        [Fact]
        public void ForceResitSitsAgainOnlyWhenPushedOff()
        {
            // The chair's key is given as text.
            OwnerDoes("/sitkey " + chair.ID, "sits on Chair");
            // A fixed wait, since the test checks that nothing more happens: seated once, and no
            // sitting again by itself.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(1, Count("sits on Chair"));
            // Force-resit starts out on, so being pushed off the seat makes the bot sit down
            // again.
            Then("sits on Chair", delegate { Grid.Unseat(BotName); });
            System.Threading.Thread.Sleep(1000);
            // Read after a pause, so that a late second sit is counted in the baseline.
            int seated = Count("sits on Chair");
            // The command toggles force-resit, and the reply shows it is now off.
            OwnerSays("/forceresit");
            Reply("force-resit is off now");
            Grid.Unseat(BotName);
            System.Threading.Thread.Sleep(1000);
            // After this second push, no new sit may appear.
            Assert.Equal(seated, Count("sits on Chair"));
        }

        [Fact]
        public void SitAfterSitsWhenTheSeatFrees()
        {
            Grid.AddAvatar(Region, "Seat Taker", new LLVector3(125, 128, 25));
            OwnerSays("/sitafter Seat Taker");
            // The first try comes before Seat Taker sits, so the bot refuses it.
            Reply("Avatar is not sitting.");
            Grid.SitAvatar("Seat Taker", chair.LocalID);
            // The condition returns 0 for the local ID when the avatar list is empty, instead of
            // searching it. It runs on the UI thread, inside Eventually.
            Ui.Eventually(delegate { return form.Bot.IsAvatarSitting(form.Bot.AvatarList.Count > 0 ? FindLocal("Seat Taker") : 0); }, "the seat taken");
            OwnerSays("/sitafter Seat Taker");
            Reply("SitAfter is set.");
            // A seat ID of 0 stands the avatar up, which frees the chair the bot was waiting for.
            Grid.SitAvatar("Seat Taker", 0);
            Expect("sits on Chair");
        }

        /// <summary>
        /// Searches the bot's avatar list by exact name and returns the local ID, or 0 when no
        /// avatar has the name.
        /// </summary>
        private uint FindLocal(string name)
        {
            foreach (Avatar av in form.Bot.AvatarList.Values)
                if (av.Name == name)
                    return av.LocalID;
            return 0;
        }

        [Fact]
        public void MovementCommands()
        {
            // Each row is a command and the log text that follows it. OwnerDoes waits for one more
            // occurrence, so repeated words such as "walks" don't match earlier lines. "/shoot
            // Owner Person" aims at the owner's place from the constructor.
            string[,] commands = {
                { "/fly", "flies" }, { "/land", "lands" }, { "/bwd", "walks backward" },
                { "/stopmove", "stops walking backward" }, { "/stopfwd", "stops walking forward" },
                { "/rot 90", "turns to heading 0 degrees" }, { "/shoot Owner Person", "shoots at <130, 128, 25>" },
            };
            for (int i = 0; i < commands.GetLength(0); i++)
                OwnerDoes(commands[i, 0], "Test Bot: " + commands[i, 1]);
            // With no argument, /rot gives the usage reply; with a word instead of a number, it
            // gives the invalid-value reply.
            OwnerSays("/rot");
            Reply("wrong usage of parameters. use \"/help rot\"");
            OwnerSays("/rot left");
            Reply("The value is invalid");
        }

        [Fact]
        public void SitCommands()
        {
            // The lower-case "chair" finds the prim named "Chair".
            OwnerSays("/sit chair");
            Expect("sits on Chair");
            OwnerSays("/sit sofa");
            Reply("Couldnt find sofa nearby.");
            OwnerSays("/sit");
            Reply("wrong usage of parameters");
        }

        [Fact]
        public void CommandsOnTheSelectedObject()
        {
            // There is no selection yet. /version is sent after /thiskey, and its reply is waited
            // for, so by then any key reply would already be logged, and none may be.
            OwnerSays("/thiskey");
            OwnerSays("/version");
            Reply("im running on version");
            Assert.Equal(0, Count("The key of the object"));
            LLUUID faceTexture = LLUUID.Random();
            // Face 0 is cleared and face 2 gets a new texture; the listing must show that texture
            // as "Face 3".
            chair.Textures.FaceTextures[0] = null;
            chair.Textures.FaceTextures[2] = new LLObject.TextureEntryFace(faceTexture);
            OwnerPointsAtChair();
            OwnerSays("/thiskey");
            Reply("The key of the object you selected is: " + chair.ID);
            OwnerSays("/thistexkey");
            Expect("Face 3: " + faceTexture);
            OwnerSays("/touchhere");
            Expect("touches Chair");
            OwnerDoes("/sithere", "sits on Chair");
            // The nextowner target is accepted: +c gives Copy and -t denies Transfer.
            OwnerSays("/thispermissions nextowner +cm-t");
            Expect("allows Copy to NextOwner on Chair");
            Expect("denies Transfer to NextOwner on Chair");
            // The owner target is refused with the usage reply.
            OwnerSays("/thispermissions owner +c");
            Reply("wrong usage of parameters");
            OwnerSays("/paythis 10");
            Expect("pays Chair L$10");
            OwnerSays("/paythis ten");
            Reply("price is not numberic");
            // After the delete, the bot's own prim list for the region must become empty as well.
            OwnerSays("/deletethis");
            Expect("deletes Chair");
            Ui.Eventually(delegate { return form.Bot.SimPrims[form.Bot.Network.CurrentSim].Count == 0; }, "the chair gone");
        }

        [Fact]
        public void MoneyCommands()
        {
            // The bot's balance starts at L$1000.
            OwnerSays("/balance");
            Reply("My balance is L$1000 .");
            OwnerSays("/givecash 50");
            Expect("pays Owner Person L$50");
            // Zero is refused, so only the two payments of 50 and 20 count: 1000 − 50 − 20 = 930.
            OwnerSays("/givecash 0");
            Reply("You cant request money amounts of zero or less.");
            OwnerSays("/pay Owner Person 20");
            Expect("pays Owner Person L$20");
            Assert.Equal(930, Grid.BalanceOf(BotName));
            // The window's balance label must also show the new amount.
            Ui.Eventually(delegate { return form.TabBoardPanel.lblBalance.Text == "L$ 930"; }, "the new balance");
            OwnerSays("/pay Owner Person lots");
            Reply("wrong usage of parameters");
        }

        [Fact]
        public void PeopleAndGroupCommands()
        {
            // Returns the owner's key, which /name2key must reply with.
            LLUUID ownerKey = Grid.AddResident(Owner);
            LLUUID group = Grid.AddGroup("Builders Club");
            OwnerSays("/name2key Owner Person");
            Reply("The key for Owner Person = " + ownerKey);
            OwnerSays("/name2key Nobody Here");
            Reply("The key for Nobody Here couldnt be found");
            OwnerSays("/invitefriend Owner Person");
            Reply("Inviting Owner Person as friend.");
            Expect("FriendshipOffered to Owner Person");
            OwnerSays("/teleportme");
            Expect("offers a teleport to Owner Person: okay here you go");
            OwnerSays("/teleport Owner Person");
            Reply("Sending a teleport offer to Owner Person");
            OwnerSays("/joingroup Builders Club");
            Expect("joins group Builders Club");
            Ui.Eventually(delegate { return form.Bot.GroupList.ContainsKey(group); }, "the group list");
            OwnerSays("/leavegroup Builders Club");
            Expect("leaves group Builders Club");
            // Calls the bot's method directly, with first and last name apart, instead of going
            // through a chat command.
            form.Bot.FindGroupNameInvite("Builders Club", "Owner", "Person");
            Expect("invites Owner Person to group Builders Club");
            // With no group name, the bot gives the usage reply.
            OwnerSays("/joingroup");
            Reply("wrong usage. use it like: \"/joingroup groupname\"");
        }

        [Fact]
        public void AnimationRepeating()
        {
            LLUUID dance = LLUUID.Random();
            OwnerSays("/repeatanims Owner Person");
            Reply("Starting to repeat animations of Owner Person");
            // The bot copies the owner's animations: a dance the owner plays is started by the
            // bot, and /stoprepeatanims stops that same animation.
            Grid.PlayAnimations(Owner, dance);
            Expect("starts animation " + dance);
            OwnerSays("/stoprepeatanims");
            Expect("stops animation " + dance);
        }

        [Fact]
        public void ChatAndInfoCommands()
        {
            OwnerSays("/shout hello all");
            Expect("Shout on channel 0: hello all");
            OwnerSays("/saychan 42 open sesame");
            Expect("Normal on channel 42: open sesame");
            // Chat on a negative channel reaches the grid as a dialog answer from the chair.
            OwnerSays("/saychan -7 secret");
            Expect("answers the dialog of Chair on channel -7: secret");
            LLUUID sound = LLUUID.Random();
            OwnerSays("/playsound " + sound);
            Expect("plays sound " + sound);
            OwnerSays("/playsound nonsense");
            Reply("false UUID");
            OwnerSays("/who");
            Expect("Owner Person ||| 2 ||| <-2, 0, 0>");
            OwnerSays("/regioninfo");
            Reply("Default Region (1000, 1000)");
            // a region whose name the map has not sent yet leaves the bot answering
            Grid.AddRegion("", 1001, 1000);
            OwnerSays("/regioninfo ");
            Reply(" (1001, 1000)");
            OwnerSays("/help");
            Reply("commands:");
            OwnerSays("/help sitkey");
            Reply("/sitkey - Sits on a object with the key you entered.");
            OwnerSays("/help nothing");
            Reply("there is no command nothing");
            // Up to this point, no line in the log names /helpnote, not even the command list sent
            // for /help.
            Assert.DoesNotContain("/helpnote", string.Join("\n", Grid.Log));
            // the help note holds the list of commands
            OwnerDoes("/helpnote", "creates Notecard 'Command Note'");
            string note = Grid.Log.Find(delegate(string line) { return line.Contains("creates Notecard 'Command Note'"); });
            // Takes the first word after the last "(" in the logged line, reads it as a number,
            // and wants more than 1000.
            Assert.True(int.Parse(note.Substring(note.LastIndexOf('(') + 1).Split(' ')[0]) > 1000, note);
            // "naïve" has five characters but six UTF-8 bytes, since ï takes two, so the
            // notecard's length counts bytes.
            Assert.Contains("Text length 6\nna\u00efve}", System.Text.Encoding.UTF8.GetString(libsecondlife.InventoryTools.CreateNotecardAsset("na\u00efve")));
        }

        [Fact]
        public void AppearanceCommands()
        {
            LLUUID clothes = Grid.AddFolder(Grid.RootFolder.UUID, "Clothes", AssetType.Clothing);
            LLUUID shirt = Grid.AddItem(clothes, "Red Shirt", AssetType.Clothing, WearableType.Shirt);
            // The shirt is worn on the grid only. /fixlook makes the bot ask for its worn items,
            // and the wait checks that the shirt's item ID then fills the bot's shirt slot.
            Grid.Wear(shirt);
            OwnerDoes("/fixlook", "asks for its worn items");
            Ui.Eventually(delegate { return form.Bot.Appearance.Wearables[(int)WearableType.Shirt] == shirt; }, "the worn shirt");
            OwnerSays("/worn");
            Reply("you are currently wearing: shirt");
            OwnerSays("/strangeavi");
            Expect("sets its appearance, height 1.99");

            Grid.AddItem(Grid.RootFolder.UUID, "Blue Pants", AssetType.Clothing, WearableType.Pants);
            Grid.AddItem(Grid.RootFolder.UUID, "Hat", AssetType.Object, WearableType.Invalid);
            // The match ignores case, and the pants are added to the shirt already worn, so both
            // are logged.
            OwnerDoes("/wear blue pants", "wears Red Shirt, Blue Pants");
            OwnerDoes("/wear Clothes", "wears the outfit Clothes");
            // An object is attached instead of worn, at the Default attachment point.
            OwnerDoes("/wear Hat", "attaches Hat to Default");
            OwnerDoes("/detach Hat", "detaches Hat");
            OwnerSays("/wear Nothing");
            Reply("Could not find: Nothing");
        }

        [Fact]
        public void InventoryCommandsActOnTheCurrentFolder()
        {
            LLUUID objects = Grid.AddFolder(Grid.RootFolder.UUID, "Objects", AssetType.Object);
            Grid.AddFolder(objects, "Old", AssetType.Unknown);
            Grid.AddItem(objects, "Box", AssetType.Object, WearableType.Invalid);
            // A second folder named "Old" in the root, so /rmdir has two folders with that name to
            // choose between.
            Grid.AddFolder(Grid.RootFolder.UUID, "Old", AssetType.Unknown);
            // the folder skeleton comes with the login
            Then("logs out", delegate { form.Bot.Network.Logout(); });
            // The window is replaced, and every later step uses the new login.
            form = LoginBot();
            OwnerSays("/cd Objects");
            Reply("Changing directory to: /Objects");
            // Removes the Old inside the current folder, Objects; the asserts check that the
            // root's Old still exists.
            OwnerDoes("/rmdir Old", "deletes folder Old");
            Assert.True(HasFolder(Grid.RootFolder.UUID, "Old"));
            Assert.False(HasFolder(objects, "Old"));
            OwnerDoes("/rezinvo Box", "rezzes Box at");
            OwnerSays("/cd Nowhere");
            // The error shows the path the name was looked up under.
            Reply("Could not find directory: /Objects/Nowhere");
            // an absolute path is found from the root folder
            OwnerSays("/cd /Old");
            Reply("Changing directory to: /Old");
            Ui.Eventually(delegate { return form.Bot.curDirectory == "/Old"; }, "the root's Old folder current");
            // From /Old this goes back to the root, so the next /rmdir removes the root's Old.
            OwnerSays("/cd ..");
            OwnerDoes("/rmdir Old", "deletes folder Old");
            Assert.False(HasFolder(Grid.RootFolder.UUID, "Old"));
        }

        /// <summary>
        /// Reads the bot's own inventory store, not the grid, and looks only at the direct children
        /// of the parent.
        /// </summary>
        private bool HasFolder(LLUUID parent, string name)
        {
            foreach (InventoryBase item in form.Bot.Inventory.Store.GetContents(parent))
                if (item is InventoryFolder && item.Name == name)
                    return true;
            return false;
        }

        [Fact]
        public void LogoutCommand()
        {
            // Beyond the reply and the grid's log line, the window must fall back to its login
            // panel.
            OwnerSays("/logout");
            Reply("logging this bot out.");
            Expect("Test Bot: logs out");
            Ui.Eventually(delegate { return form.CurrentPanel == form.LoginPanel; }, "the login panel");
        }
    }
}
