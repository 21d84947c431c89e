/*
 * Starts the program and keeps the bot windows. Main loads the saved configuration, opens a first
 * bot window and runs the message loop without a main form, so the program lives until
 * Application.Exit. Each window is opened by NewBot, which adds it to BotForms and subscribes
 * OnBotFormEvent; the first call also builds the tray icon. Window events keep connectedForms,
 * whose count is the tray text, and closing the last window hides the tray and exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace RenriVex
{
    /// <summary>
    /// The start of the program and the one config store: the saved bots (rg), the owner of all
    /// bots, and the tray icon that keeps the bot windows.
    /// </summary>
    public static class Program
    {
        public static Configuration rg = new Configuration();
        public static string owner = "";
        // set by the -3d switch: builds the 3D viewer of the Local objects tab
        public static bool dViewer = false;
        /// <summary>
        /// The build date is the assembly file's last write time, read once when the class is first
        /// used.
        /// </summary>
        public static string BuildDate = File.GetLastWriteTime(typeof(Program).Assembly.Location).ToString("yyyy-MM-dd");

        public static List<frmSLBOT> BotForms = new List<frmSLBOT>();
        private static List<frmSLBOT> connectedForms = new List<frmSLBOT>();
        private static NotifyIcon tray;

        [STAThread]
        public static void Main(string[] args)
        {
            // The switch must match exactly, in lowercase; "-3D" is not recognised.
            dViewer = Array.IndexOf(args, "-3d") >= 0;
            Application.EnableVisualStyles();
            rg.Load();
            NewBot();
            Application.Run();
        }

        /// <summary>
        /// Opens another bot window, kept by the tray.
        /// </summary>
        public static frmSLBOT NewBot()
        {
            frmSLBOT form = new frmSLBOT();
            form.OnBotFormEvent += new frmSLBOT.BotFormCallback(OnBotFormEvent);
            BotForms.Add(form);
            // The tray takes the first window's icon and is built before that window is shown, so
            // tray is set before UpdateTrayText can run for it.
            if (tray == null)
                MakeTray(form.Icon);
            form.Show();
            return form;
        }

        private static void MakeTray(System.Drawing.Icon icon)
        {
            tray = new NotifyIcon();
            tray.Icon = icon;
            tray.ContextMenuStrip = new ContextMenuStrip();
            tray.ContextMenuStrip.Items.Add(LanguageStrings.NewBot, null, delegate(object o, EventArgs e) { NewBot(); });
            tray.ContextMenuStrip.Items.Add(LanguageStrings.ChangeOwnerAllBots, null, delegate(object o, EventArgs e) { ChangeOwnerAllBots(); });
            tray.ContextMenuStrip.Items.Add(LanguageStrings.Exit, null, delegate(object o, EventArgs e)
            {
                // A copy is iterated, so BotForms may change while the windows close without
                // breaking the loop.
                foreach (frmSLBOT form in new List<frmSLBOT>(BotForms))
                    form.Close();
            });
            // a minimized bot window hides itself; a click on the tray shows it again
            tray.MouseClick += delegate(object o, MouseEventArgs e)
            {
                // Only a left click shows the hidden windows; the right click opens the context
                // menu.
                if (e.Button != MouseButtons.Left)
                    return;
                foreach (frmSLBOT form in BotForms)
                {
                    if (!form.Visible)
                    {
                        form.Show();
                        form.WindowState = FormWindowState.Normal;
                    }
                }
            };
            UpdateTrayText();
            tray.Visible = true;
        }

        public static void ChangeOwnerAllBots()
        {
            frmInputbox box = new frmInputbox();
            if (box.ShowDialog() == DialogResult.OK)
            {
                // The trimmed text is kept in owner and set on every open window. Cancel leaves
                // all owners as they were.
                owner = box.tbBotOwnerChange.Text.Trim();
                foreach (frmSLBOT form in BotForms)
                    form.SetBotOwner(owner);
            }
        }

        private static void OnBotFormEvent(frmSLBOT who, BotFormEventType what, string data)
        {
            switch (what)
            {
                case BotFormEventType.LOGGEDIN:
                    // The Contains check keeps a window from being counted twice when LOGGEDIN
                    // comes again.
                    if (!connectedForms.Contains(who))
                        connectedForms.Add(who);
                    break;
                case BotFormEventType.LOGGEDOFF:
                    connectedForms.Remove(who);
                    break;
                case BotFormEventType.CLOSE:
                    connectedForms.Remove(who);
                    // Exit happens only when the window was in the list and was the last one. A
                    // second CLOSE for the same window finds nothing to remove and does not exit.
                    if (BotForms.Remove(who) && BotForms.Count == 0)
                    {
                        tray.Visible = false;
                        Application.Exit();
                    }
                    break;
            }
            // The tray text is refreshed after every event, including NAME_CHANGED, which changes
            // neither list.
            UpdateTrayText();
        }

        private static void UpdateTrayText()
        {
            tray.Text = LanguageStrings.ThereAreCurrently + " " + connectedForms.Count + " " + LanguageStrings.BotsConnected;
        }
    }
}
