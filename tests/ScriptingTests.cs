using System;
using System.IO;
using System.Text;
using System.Threading;
using GhettoScript;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// The Scripting tab behind the licence: scripts loaded into the bot window's ScriptSystem run
    /// bot commands and their own aliases, read from what the grid and the Main page log show.
    /// </summary>
    public class ScriptingTests : BotTest, IDisposable
    {
        /// <summary>
        /// Set by LoadScript; Scripts can only be read after that call.
        /// </summary>
        private frmSLBOT form;
        private string path;

        /// <summary>
        /// Looked up through the bot window's panel on each access, so it needs form to be set.
        /// </summary>
        private ScriptSystem Scripts
        {
            get { return form.TabBoardPanel.Scripts; }
        }

        /// <summary>Logs a bot in and loads the text as a script file, as the Load script
        /// button does after its file box.</summary>
        private void LoadScript(string text)
        {
            form = LoginBot();
            path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            // Checking the returned status here makes a parse error fail the test at the load, not
            // later at an Expect that would only time out.
            Assert.Equal(ScriptStatus.ScriptLoaded, Ui.Run(delegate { return Scripts.LoadScript(path); }));
        }

        public void Dispose()
        {
            // path stays null in a test that never calls LoadScript, such as the one that parses
            // with a bare Script.
            if (path != null)
                File.Delete(path);
        }

        private void CallAlias(string name, params string[] args)
        {
            Ui.Run(delegate { Scripts.CallAlias(null, name, args); });
        }

        private void LogShows(string text)
        {
            // Polls the log text until it contains the line, with the message naming what was
            // awaited.
            Ui.Eventually(delegate { return form.TabBoardPanel.tbLog.Text.Contains(text); }, "the Main page log to show: " + text);
        }

        [Fact]
        public void TheLoadEventRunsBotCommandsAndTheLogShowsTheLoadAndTheReplies()
        {
            LoadScript("event load { fly; version }");
            Expect("Test Bot: flies");
            // One event section and no alias sections give "0 aliases, 1 events".
            LogShows("Script " + path + " loaded: 0 aliases, 1 events.");
            LogShows("im running on version 0.705");
        }

        [Fact]
        public void AliasesTakeArgumentsAndCallOtherAliases()
        {
            LoadScript("alias greet { shout hello $1 $2 }\nalias welcome { greet $1 Smith }");
            // welcome Bob calls greet with $1 = Bob and a literal Smith as $2, which gives "hello
            // Bob Smith".
            Then("Shout on channel 0: hello Bob Smith", delegate { CallAlias("welcome", "Bob"); });
        }

        [Fact]
        public void IfElseifElseRunsOneBranch()
        {
            // one sets %a to 1 (first), two uses the "set %a = 2" form (second), three sets 3
            // (third). bee reaches first only through %b == 2, because %a then holds 3 or is
            // unset.
            LoadScript(
                "alias choose {\n" +
                "  if ((%a == 1) || (%b == 2)) { shout first }\n" +
                "  elseif (%a == 2) { shout second }\n" +
                "  else { shout third }\n" +
                "}\n" +
                "alias one { set %a 1; choose }\n" +
                "alias two { set %a = 2; choose }\n" +
                "alias three { set %a 3; choose }\n" +
                "alias bee { set %b 2; choose }");
            string[,] calls = { { "one", "first" }, { "two", "second" }, { "three", "third" }, { "bee", "first" } };
            for (int i = 0; i < calls.GetLength(0); i++)
                Then("Shout on channel 0: " + calls[i, 1], delegate { CallAlias(calls[i, 0]); });
            // Each Then saw at least one shout, so a total of 4 proves that no call ran two
            // branches.
            Assert.Equal(4, Count("Shout on channel 0: "));
        }

        [Fact]
        public void ABareConditionIsFalseForZeroAndUnsetVariables()
        {
            // %z is 0 and %none is unset, so both bare conditions are false and only "done" is
            // shouted; the count of 1 checks that.
            LoadScript("alias test { set %z 0; if (%z) { shout zero }; if (%none) { shout none }; if (%z == 0) { shout done } }");
            Then("Shout on channel 0: done", delegate { CallAlias("test"); });
            Assert.Equal(1, Count("Shout on channel 0: "));
        }

        [Fact]
        public void ALineOfAnUnsetVariableIsSkipped()
        {
            // The line made of an unset variable does not stop the alias, so the shout after it
            // still runs.
            LoadScript("alias test { %none; shout after }");
            Then("Shout on channel 0: after", delegate { CallAlias("test"); });
        }

        [Fact]
        public void AnEventsIdentifiersOverrideTheSharedOnes()
        {
            LoadScript("event greet { shout hello $who }");
            // The shared $who is "everyone", but the event's own dictionary gives Bob, and the
            // expected "hello Bob" shows that the event's value wins.
            Scripts.RegisterIdentifier("$who", "everyone");
            Then("Shout on channel 0: hello Bob", delegate
            {
                Ui.Run(delegate { Scripts.CallEvent(null, "greet", new System.Collections.Generic.Dictionary<string, string> { { "$who", "Bob" } }); });
            });
        }

        [Fact]
        public void TimersFireTheirCountAndStopWhenRemoved()
        {
            // Each timer takes a name, a count, a 100 ms interval and a command. twice fires fly
            // two times; always has a count of 0 and keeps landing until "timer -r always" removes
            // it.
            LoadScript("event load { timer twice 2 100 fly; timer always 0 100 land }\nalias stop { timer -r always }");
            Ui.Eventually(delegate { return Count("Test Bot: flies") == 2 && Count("Test Bot: lands") >= 2; }, "both timers firing");
            CallAlias("stop");
            // The 300 ms wait lets a tick already in flight finish before sampling; the next 500
            // ms spans five intervals with no new landing.
            Thread.Sleep(300);
            int landed = Count("Test Bot: lands");
            Thread.Sleep(500);
            Assert.Equal(landed, Count("Test Bot: lands"));
            // fly stays at exactly 2, because the counted timer stopped on its own.
            Assert.Equal(2, Count("Test Bot: flies"));
        }

        [Fact]
        public void ApplyInTheEditorReloadsTheEditedText()
        {
            LoadScript("event load { fly }");
            Expect("Test Bot: flies");
            // The editor is read from the ScriptSystem's field named scriptEditor.
            ScriptEditor editor = Ui.Field<ScriptEditor>(Scripts, "scriptEditor");
            Then("Test Bot: lands", delegate
            {
                Ui.Run(delegate
                {
                    // Apply reloads the edited text, so its load event lands and the new alias hop
                    // becomes callable.
                    editor.tbScript.Text = "event load { land }\r\nalias hop { fly }";
                    editor.mnuApply.PerformClick();
                });
            });
            Then("Test Bot: flies", delegate { CallAlias("hop"); });
        }

        [Fact]
        public void AFailedApplyDropsTheScriptFromTheViewMenu()
        {
            LoadScript("event load { fly }");
            ScriptEditor editor = Ui.Field<ScriptEditor>(Scripts, "scriptEditor");
            // Post does not wait for the click, which would stay in the modal error box until
            // CloseWindow closes it.
            Ui.Post(delegate
            {
                editor.tbScript.Text = "evnt load { fly }";
                editor.mnuApply.PerformClick();
            });
            Assert.Contains("UnknownSectionType error", Ui.CloseWindow("MessageBoxForm"));
            // A failed Apply leaves no script listed in the View menu.
            Ui.Eventually(delegate { return editor.mnuView.DropDownItems.Count == 0; }, "an empty View menu");
        }

        [Fact]
        public void OpeningALoadedScriptAgainThatNoLongerParsesLeavesTheOthersInTheViewMenu()
        {
            LoadScript("event load { fly }");
            string keep = Path.GetTempFileName();
            File.WriteAllText(keep, "alias hop { fly }");
            ScriptEditor editor = Ui.Field<ScriptEditor>(Scripts, "scriptEditor");
            try
            {
                Ui.Run(delegate { Scripts.LoadScript(keep); });
                // The first file is rewritten so that it no longer parses, then opened again; only
                // the second script must stay in the View menu.
                File.WriteAllText(path, "evnt load { shout broken }");
                Ui.Post(delegate { Scripts.LoadScript(path); });
                Assert.Contains("UnknownSectionType error", Ui.CloseWindow("MessageBoxForm"));
                Ui.Eventually(delegate { return editor.mnuView.DropDownItems.Count == 1; }, "one script in the View menu");
                Ui.Run(delegate { editor.mnuView.DropDownItems[0].PerformClick(); });
                // Clicking the one remaining menu entry shows the kept script's text.
                Assert.Equal("alias hop { fly }", Ui.Run(delegate { return editor.tbScript.Text; }));
            }
            finally
            {
                File.Delete(keep);
            }
        }

        [Fact]
        public void ClosingTheEditorWithUnappliedEditsAsksWhetherToDropThem()
        {
            LoadScript("event load { fly }");
            ScriptEditor editor = Ui.Field<ScriptEditor>(Scripts, "scriptEditor");
            Scripts.ShowEditor();
            Ui.Eventually(delegate { return editor.Visible; }, "the editor shown");
            Ui.Run(delegate { editor.tbScript.Text = "event load { land }"; });
            bool closeReturned = false;
            // closeReturned records that the first Close has come back after the No answer.
            Ui.Post(delegate { editor.Close(); closeReturned = true; });
            Ui.ClickMessageBoxButton("No");
            // a second Close made before the first one has returned shows no box
            Ui.Eventually(delegate { return closeReturned; }, "the first close to return");
            // Answering No keeps the editor open with its unapplied edits.
            Assert.True(Ui.Run(delegate { return editor.Visible; }));
            Ui.Post(editor.Close);
            // The second Close asks again, and Yes drops the edits and hides the editor.
            Ui.ClickMessageBoxButton("Yes");
            Ui.Eventually(delegate { return !editor.Visible; }, "the editor closed");
        }

        [Fact]
        public void AnUnknownSectionKeywordIsALoadError()
        {
            // Parses the bytes directly, with no bot; "macro" is not a section keyword.
            Assert.Equal(ScriptStatus.UnknownSectionType, new Script().LoadScript(Encoding.ASCII.GetBytes("macro greet { shout hello }")));
        }

        [Fact]
        public void UnloadingAScriptStopsItsTimers()
        {
            LoadScript("event load { timer always 0 100 land }");
            Ui.Eventually(delegate { return Count("Test Bot: lands") >= 2; }, "the timer firing");
            ScriptEditor editor = Ui.Field<ScriptEditor>(Scripts, "scriptEditor");
            // Unload from the editor's menu stops the timer; the same 300 ms and 500 ms sampling
            // as above checks that no further landing follows.
            Ui.Run(delegate { editor.mnuUnload.PerformClick(); });
            Thread.Sleep(300);
            int landed = Count("Test Bot: lands");
            Thread.Sleep(500);
            Assert.Equal(landed, Count("Test Bot: lands"));
        }
    }
}
