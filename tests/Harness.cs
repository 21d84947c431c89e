using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using libsecondlife;
using libsecondlife.Utilities;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// One UI thread with a message loop for the whole run: windows are made and driven on it, as
    /// the program runs them, and the bots' events reach them through it.
    /// </summary>
    public static class Ui
    {
        private static readonly Control marshal;

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(delegate()
            {
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                // The first window stays open, so closing the others never ends the program.
                Program.NewBot();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            marshal = control;
        }

        public static T Run<T>(Func<T> work)
        {
            return (T)marshal.Invoke(work);
        }

        public static void Run(Action work)
        {
            marshal.Invoke(work);
        }

        /// <summary>Starts work on the UI thread without waiting, for what opens a modal box.</summary>
        public static void Post(Action work)
        {
            marshal.BeginInvoke(work);
        }

        public static void Eventually(Func<bool> condition, string what, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for: " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits for an open window of that type, closes it, and returns its caption
        /// and, for a message box, its text.</summary>
        public static string CloseWindow(string typeName, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (true)
            {
                string found = Run(delegate
                {
                    foreach (Form form in new List<Form>(GetOpenForms()))
                    {
                        if (form.GetType().Name == typeName)
                        {
                            string text = form.Text + "|" + MessageText(form);
                            form.Invoke(new MethodInvoker(form.Close));
                            return text;
                        }
                    }
                    return null;
                });
                if (found != null)
                    return found;
                Assert.True(DateTime.Now < end, "no " + typeName + " was shown");
                Thread.Sleep(50);
            }
        }

        /// <summary>Answers the open message box with one of its buttons, and waits for it to
        /// close, so that a box asked for next is not mistaken for this one.</summary>
        public static void ClickMessageBoxButton(string text)
        {
            Form clicked = null;
            Eventually(delegate
            {
                foreach (Form box in GetOpenForms())
                {
                    if (box.GetType().Name != "MessageBoxForm")
                        continue;
                    foreach (Button button in Field<Button[]>(box, "buttons"))
                    {
                        if (button != null && button.Text.Replace("&", "") == text)
                        {
                            button.PerformClick();
                            clicked = box;
                            return true;
                        }
                    }
                }
                return false;
            }, "a message box with " + text);
            Eventually(delegate { return !new List<Form>(GetOpenForms()).Contains(clicked); }, "the message box closed");
        }

        public static IEnumerable<Form> GetOpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? "" : (string)field.GetValue(form);
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type != null)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
                type = type.BaseType;
            }
            throw new ArgumentException("no field " + name);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
        }
    }

    /// <summary>
    /// Shared steps: a fresh stand-in world, and a bot window logged in behind the licence check.
    /// </summary>
    public abstract class BotTest
    {
        public const string Owner = "Owner Person";
        public const string BotName = "Test Bot";

        protected readonly StandInGrid Grid = StandInGrid.Current;

        protected BotTest()
        {
            Grid.Reset();
            Grid.AddResident(Owner);
        }

        /// <summary>A new bot window, logged in as the program's Login does after the licence
        /// check: the name, the login parameters and BeginLogin.</summary>
        protected frmSLBOT LoginBot(string name = BotName, string owner = Owner)
        {
            frmSLBOT form = Ui.Run(delegate
            {
                frmSLBOT f = Program.NewBot();
                f.BotConf.ParseFullName(name);
                f.SetBotOwner(owner);
                return f;
            });
            BeginLogin(form, name, "secret");
            Ui.Eventually(delegate { return form.CurrentPanel == form.TabBoardPanel && form.Bot.BotOwnerKey != LLUUID.Zero; }, "the tab board and the owner's key");
            return form;
        }

        protected static void BeginLogin(frmSLBOT form, string name, string password)
        {
            string[] names = name.Split(' ');
            TBNetworkManager networking = form.Bot.Networking;
            form.Bot.Firstname = names[0];
            form.Bot.Lastname = names[1];
            form.Bot.Password = password;
            LoginParams login = form.Bot.Network.DefaultLoginParams(names[0], names[1], password, "tests", "tests");
            typeof(TBNetworkManager).GetField("loginParams", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(networking, login);
            form.Bot.Network.BeginLogin(login);
        }

        /// <summary>The owner sends the bot an instant message.</summary>
        protected void OwnerSays(string message)
        {
            Grid.SendIM(Owner, BotName, message, InstantMessageDialog.MessageFromAgent);
        }

        protected void Expect(string logText, int milliseconds = 5000)
        {
            Assert.True(Grid.WaitFor(logText, milliseconds), "the grid never saw: " + logText + "\n" + string.Join("\n", Grid.Log));
        }

        protected int Count(string text)
        {
            return Grid.Log.FindAll(delegate(string line) { return line.Contains(text); }).Count;
        }

        /// <summary>Does something and waits until the grid sees the text once more.</summary>
        protected void Then(string text, Action act)
        {
            int before = Count(text);
            act();
            Ui.Eventually(delegate { return Count(text) > before; }, "the grid to see: " + text + "\n" + string.Join("\n", Grid.Log));
        }

        /// <summary>The owner sends a command and the grid sees the text once more.</summary>
        protected void OwnerDoes(string command, string text)
        {
            Then(text, delegate { OwnerSays(command); });
        }

        /// <summary>Waits for the bot's reply to the owner that contains the text.</summary>
        protected void Reply(string text, int milliseconds = 5000)
        {
            Ui.Eventually(delegate { return Grid.Log.Exists(delegate(string line) { return line.Contains("to " + Owner + ": ") && line.Contains(text); }); }, "the reply: " + text + "\n" + string.Join("\n", Grid.Log), milliseconds);
        }
    }
}
