/*
 * Runs a named command string on a repeating thread-pool timer for a set number of ticks. Each
 * tick raises OnElapsed with the current command; when the count runs out the timer disposes
 * itself and raises OnDisposed with its name.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace GhettoScript
{
    public class ScriptTimer
    {
        public delegate void ElapseDelegate(string commandString);
        public delegate void DisposeDelegate(string timerName);

        private ElapseDelegate onElapsed;
        private DisposeDelegate onDisposed;
        private Timer timer;
        private int repeats;
        private string command;
        private string name;

        public event ElapseDelegate OnElapsed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onElapsed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onElapsed -= value; }
        }

        public event DisposeDelegate OnDisposed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onDisposed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onDisposed -= value; }
        }

        public int Repeats
        {
            get { return repeats; }
        }

        public string Command
        {
            get { return command; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// The timer starts at once: its first tick comes after interval milliseconds, then one
        /// every interval after that.
        /// </summary>
        public ScriptTimer(string timerName, int interval, int repeats, string commandString)
        {
            this.name = timerName;
            this.repeats = repeats;
            this.command = commandString;

            timer = new Timer(delegate(object sender) { Tick(); }, null, interval, interval);
        }

        /// <summary>
        /// Replaces the remaining count and the command and restarts the period; the result is
        /// whatever Timer.Change reports.
        /// </summary>
        public bool Change(int interval, int repeats, string command)
        {
            this.repeats = repeats;
            this.command = command;

            return timer.Change(interval, interval);
        }

        private void Tick()
        {
            // Decremented atomically because ticks run on pool threads. With repeats 3 the ticks
            // see 2, 1, 0 and the third disposes the timer; starting at 0 or below, left never
            // equals 0 and the timer keeps firing.
            int left = Interlocked.Decrement(ref repeats);
            if (onElapsed != null)
                onElapsed(command);

            if (left == 0)
            {
                timer.Dispose();
                if (onDisposed != null)
                    onDisposed(name);
            }

        }
    }
}
