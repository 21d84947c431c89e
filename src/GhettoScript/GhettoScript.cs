/*
 * Loads and runs a small brace-delimited script language made of named aliases and events, and
 * hands each plain command line to subscribers of OnCommandRequest. LoadScript breaks the text
 * into lines at newlines, semicolons and braces, pairs each section header with its braced body,
 * and swaps in the new tables only when the whole text has parsed. CallAlias and CallEvent look up
 * a body and pass it to ExecuteCommands. ExecuteCommands walks the lines, handling if/elseif/else
 * blocks, var/set/unset/inc/dec identifiers and timer lines, and substitutes identifiers through
 * ParseString before raising the event. Names starting with $ come from the caller's dictionary,
 * while % names are looked up first among locals of one ExecuteCommands call and then among
 * globals shared by the whole script. Timers feed their command text back through the same event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace GhettoScript
{
    public class Script
    {
        #region Enumerator Function

        /// <summary>
        /// Case-insensitive lookup of an enum member name that returns the member's declared
        /// spelling, so "alias" gives "Alias", which Enum.Parse then accepts. It returns null when
        /// no member name matches.
        /// </summary>
        public static string GetEnumCase(Type enumType, string enumString)
        {
            foreach (object o in Enum.GetValues(enumType))
            {
                if (o.ToString().ToLower() == enumString.ToLower())
                    return o.ToString();
            }

            return null;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Raised with the command word and the remaining words as arguments, once for each command
        /// line run and each timer firing. For timer commands the sender is null.
        /// </summary>
        public event CommandRequestDelegate OnCommandRequest;

        /// <summary>
        /// Alias and event tables are keyed by name. Other members lock the table object while
        /// reading or adding, and LoadScript replaces both tables outright.
        /// </summary>
        private Dictionary<string, ScriptAlias> aliases = new Dictionary<string, ScriptAlias>();
        private Dictionary<string, ScriptEvent> events = new Dictionary<string,ScriptEvent>();
        /// <summary>
        /// Holds %-prefixed variables written by "set". They are shared by every alias and event
        /// run of this script, and LoadScript leaves them in place.
        /// </summary>
        private Dictionary<string, string> globalIdentifiers = new Dictionary<string, string>();
        /// <summary>
        /// Timers are kept by name. AddTimer reuses an entry of the same name, and a timer's
        /// OnDisposed removes its own entry.
        /// </summary>
        private Dictionary<string, ScriptTimer> timers = new Dictionary<string, ScriptTimer>();
        /// <summary>
        /// Holds the decoded script text before any line splitting, exposed through RawText.
        /// </summary>
        private string rawdata;

        #endregion

        #region Constructor Methods

        public Script()
        {
        }

        /// <summary>
        /// The sender is not used, and the status from LoadScript is dropped. A missing or
        /// unparsable file therefore leaves the alias and event tables empty.
        /// </summary>
        public Script(object sender, string scriptFile)
        {
            LoadScript(scriptFile);
        }

        #endregion

        #region Timer Handling

        /// <summary>
        /// A name already in the table has its existing timer changed instead of getting a second
        /// timer, and in either case the table's timer for that name is returned. A new timer
        /// splits its command on spaces when it fires, so "say hi there" raises OnCommandRequest
        /// with command "say" and arguments ["hi", "there"].
        /// </summary>
        public ScriptTimer AddTimer(string name, int interval, int repeats, string command)
        {
            lock (timers)
            {
                if (timers.ContainsKey(name))
                    timers[name].Change(interval, repeats, command);
                else
                {
                    ScriptTimer newTimer = new ScriptTimer(name, interval, repeats, command);
                    newTimer.OnElapsed += delegate(string cmd)
                    {
                        string[] words = cmd.Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
                        string[] args = new string[words.Length - 1];

                        Array.Copy(words, 1, args, 0, args.Length);
                        OnCommandRequest(null, words[0], args);
                    };

                    newTimer.OnDisposed += new ScriptTimer.DisposeDelegate(removeTimer);
                    timers.Add(name, newTimer);
                }
                return timers[name];
            }
        }

        /// <summary>
        /// Hooked to each new timer's OnDisposed event so that a disposed timer drops out of the
        /// table.
        /// </summary>
        private void removeTimer(string timerName)
        {
            lock (timers)
            {
                timers.Remove(timerName);
            }
        }

        /// <summary>
        /// Stops every timer of this script, for when it is unloaded or replaced.
        /// </summary>
        public void StopTimers()
        {
            lock (timers)
            {
                foreach (ScriptTimer timer in timers.Values)
                    timer.Change(System.Threading.Timeout.Infinite, 0, timer.Command);
                timers.Clear();
            }
        }

        #endregion

        #region Public Methods

        public string RawText
        {
            // Set at the start of every byte-level load, so it reflects the last text given even
            // when that load failed.
            get { return rawdata; }
        }

        public int AliasCount
        {
            get
            {
                // Both counts are read under their table's lock.
                lock (aliases)
                {
                    return this.aliases.Count;
                }
            }
        }

        public int EventCount
        {
            get
            {
                lock (events)
                {
                    return this.events.Count;
                }
            }
        }
        
        /// <summary>
        /// The alias is added only when the name is free, and a duplicate returns false and keeps
        /// the existing alias. The given list is stored as the alias body without being copied.
        /// </summary>
        public bool AddAlias(string name, List<string> commands, bool local)
        {
            lock (aliases)
            {
                if (!aliases.ContainsKey(name))
                {
                    this.aliases.Add(name, new ScriptAlias(commands, local));
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Follows the same rule as AddAlias: a duplicate name returns false and the first event
        /// stays.
        /// </summary>
        public bool AddEvent(string eventName, List<string> commands)
        {
            lock (events)
            {
                if (!events.ContainsKey(eventName))
                {
                    this.events.Add(eventName, new ScriptEvent(commands));
                    return true;
                }

                return false;
            }
        }

        public ScriptAlias GetAlias(string aliasName)
        {
            lock (aliases)
            {
                // An unknown name yields null. GetEvent below follows the same rule.
                if (aliases.ContainsKey(aliasName))
                    return aliases[aliasName];

                return null;
            }
        }

        public ScriptEvent GetEvent(string eventName)
        {
            lock (events)
            {
                if (events.ContainsKey(eventName))
                    return events[eventName];

                return null;
            }
        }

        /// <summary>
        /// Returns false for an unknown alias. The lock covers only the lookup, so the alias body
        /// runs without holding it. The args become $1..$n in the given identifiers.
        /// </summary>
        public bool CallAlias(object sender, string aliasName, string[] args, Dictionary<string,string> identifiers)
        {
            ScriptAlias alias;
            lock (aliases)
            {
                if (!aliases.TryGetValue(aliasName, out alias))
                    return false;
            }

            // Argument i is written to "$" + (i + 1), so ["a", "b"] sets $1 = "a" and $2 = "b".
            // These entries overwrite earlier values in the caller's dictionary and stay there
            // after the call.
            for (int i = 0; i < args.Length; i++)
                identifiers["$" + (i + 1)] = args[i];
            this.ExecuteCommands(sender, alias.Lines, identifiers);
           
            return true;
        }
        
        /// <summary>
        /// Works like CallAlias without arguments: the identifiers are passed through unchanged,
        /// and the body runs after the lock is released. An unknown event returns false.
        /// </summary>
        public bool CallEvent(object sender, string eventName, Dictionary<string, string> identifiers)
        {
            ScriptEvent scriptEvent;
            lock (events)
            {
                if (!events.TryGetValue(eventName, out scriptEvent))
                    return false;
            }

            this.ExecuteCommands(sender, scriptEvent.Lines, identifiers);
            return true;
        }

        /// <summary>
        /// A missing file or a read error returns its status and leaves the current aliases and
        /// events untouched. The text passes through ASCII encoding before parsing, so characters
        /// outside ASCII become "?".
        /// </summary>
        public ScriptStatus LoadScript(string scriptFile)
        {            
            if (!File.Exists(scriptFile))
                return ScriptStatus.FileNotFound;
            else
            {
                string buffer;

                try
                {
                    using (StreamReader scriptReader = new StreamReader(scriptFile))
                        buffer = scriptReader.ReadToEnd();
                }
                catch
                {
                    return ScriptStatus.UnknownFileError;
                }

                return this.LoadScript(Encoding.ASCII.GetBytes(buffer));
            }
        }

        public ScriptStatus LoadScript(byte[] scriptData)
        {
            string scriptCode = Encoding.ASCII.GetString(scriptData);
            rawdata = scriptCode;

            // Each brace ends up on its own line and every ";" becomes a line break. For example,
            // "alias hi { say hi; say bye }" yields the lines "alias hi ", "{", " say hi", " say
            // bye ", "}", with surrounding spaces kept.
            scriptCode = scriptCode.Replace("\r", "").Replace("{", "\n{\n").Replace("}", "\n}\n").Replace(";", "\n");

            string[] scriptLines = scriptCode.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, ScriptAlias> newAliases = new Dictionary<string, ScriptAlias>();
            Dictionary<string, ScriptEvent> newEvents = new Dictionary<string, ScriptEvent>();
            
            // A null value means the parser is between sections and the next non-blank line must
            // be a header. Otherwise the lines belong to the body of CurrentAlias or
            // CurrentEventName.
            ScriptSectionType? CurrentSectionType = null;
            string CurrentAlias = null;
            string CurrentEventName = null;
            bool isLocal = false;

            List<string> sectionLines = new List<string>();
            // Tracks brace depth inside the current section. The outermost pair is dropped, while
            // inner braces are stored so that ExecuteCommands can match its blocks.
            int openBraces = 0;
            string[] space = new string[] { " " };

            for (int i=0; i< scriptLines.Length; i++)
            {
                string[] words = scriptLines[i].Split(space, StringSplitOptions.RemoveEmptyEntries);

                // Lines made only of spaces are skipped, both between sections and inside bodies.
                if (words.Length == 0)
                    continue;

                if (CurrentSectionType == null)
                {
                    // The first word of a header names the section type, matched
                    // case-insensitively. An unknown word stops the load with UnknownSectionType,
                    // and nothing is replaced.
                    string enumCase = GetEnumCase(typeof(ScriptSectionType), words[0]);

                    if (enumCase == null)
                        return ScriptStatus.UnknownSectionType;

                    CurrentSectionType = (ScriptSectionType)Enum.Parse(typeof(ScriptSectionType), enumCase);

                    // A header needs a name after the type word, and any further words are
                    // ignored. Every type other than Alias stores its name as an event name.
                    if (words.Length < 2)
                        return ScriptStatus.InvalidDefinition;
                    
                    if (CurrentSectionType == ScriptSectionType.Alias)
                    {
                        CurrentAlias = words[1];
                    }
                    else
                    {
                        CurrentEventName = words[1];
                    }

                    continue;
                }
                else
                {
                    bool isIgnored = false;
                    // The first "{" of a section is marked as ignored so that the body's outer
                    // brace is not stored.
                    if (scriptLines[i].Trim() == "{")
                    {
                        if (openBraces == 0)
                            isIgnored = true;

                        openBraces++;
                    }
                    else if (scriptLines[i].Trim() == "}")
                        openBraces--;

                    // When depth returns to zero the section closes, and the closing "}" is never
                    // stored. A body line that arrives before any "{" also lands here at depth 0,
                    // so it closes the section with what was collected so far and the line itself
                    // is dropped.
                    if (openBraces == 0)
                    {
                        if (CurrentSectionType == ScriptSectionType.Alias)
                        {
                            Console.WriteLine("Adding {0} \"{1}\" ({2} lines)...", CurrentSectionType, CurrentAlias, sectionLines.Count);
                            
                            // A repeated name fails the whole load with DuplicateDefinition. The
                            // current tables stay in place because nothing is assigned until the
                            // end.
                            if (newAliases.ContainsKey(CurrentAlias))
                                return ScriptStatus.DuplicateDefinition;

                            // The lines are copied because sectionLines is cleared and reused for
                            // the next section.
                            newAliases.Add(CurrentAlias, new ScriptAlias(new List<string>(sectionLines), isLocal));
                            isLocal = false;
                        }
                        else if (CurrentSectionType == ScriptSectionType.Event)
                        {
                            Console.WriteLine("Adding {0} \"{1}\" ({2} lines)...", CurrentSectionType, CurrentEventName, sectionLines.Count);
                            
                            if (newEvents.ContainsKey(CurrentEventName))
                                return ScriptStatus.DuplicateDefinition;

                            newEvents.Add(CurrentEventName, new ScriptEvent(new List<string>(sectionLines)));
                        }
                        CurrentSectionType = null;
                        sectionLines.Clear();
                        continue;
                    }
                    else if (isIgnored == false)
                        sectionLines.Add(scriptLines[i]);
                }
            }

            // A section still open at the end of the text is unfinished.
            if (CurrentSectionType != null)
                return ScriptStatus.InvalidDefinition;

            // Both tables are replaced together, so aliases and events missing from the new text
            // are gone. Globals and timers are not touched here.
            this.aliases = newAliases;
            this.events = newEvents;
            return ScriptStatus.ScriptLoaded;                            
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Runs one body's lines in order and always returns 0. The lines after if/elseif/else are
        /// gathered and run through a recursive call once the matching brace closes them. That call
        /// gets the same $ dictionary but builds its own empty local table, so % names made with
        /// var in the outer body are not found inside the block.
        /// </summary>
        private int ExecuteCommands(object sender, List<string> commands, Dictionary<string, string> nonglobalIdentifiers)
        {
            string[] space = new string[] { " " };
            // collectingBlock stays set while a conditional block is being gathered, and
            // blockLevel is the brace depth at its keyword. branchTaken records whether any branch
            // of the current if/elseif/else chain has been chosen.
            bool collectingBlock = false;
            int level = 0;
            int blockLevel = 0;
            bool branchTaken = false;
            bool runBlock = false;

            List<string> scriptlines = new List<string>();
            Dictionary<string, string> localIdentifiers = new Dictionary<string, string>();
            string line;

            foreach (string rawline in commands)
            {
                line = rawline;

                // Depth is updated before anything else, so a block's closing brace brings level
                // back to blockLevel on that same line.
                if (line == "{") level++;
                if (line == "}") level--;

                // When a gathered block closes, it runs if its branch was chosen and the buffer is
                // reset. Example: "if $1 == a" at depth 0 followed by "{", "say x", "}" gathers
                // ["{", "say x"], and the "}" drops depth to 0 and runs them. A keyword line must
                // be followed directly by "{"; otherwise the next line closes an empty block at
                // once and is then handled as an ordinary line.
                if (collectingBlock && level == blockLevel)
                {
                    if (runBlock) ExecuteCommands(sender, scriptlines, nonglobalIdentifiers);
                    collectingBlock = false;
                    blockLevel = 0;
                    scriptlines = new List<string>();
                }

                string[] words = line.Split(space, StringSplitOptions.RemoveEmptyEntries);
                
                if (collectingBlock)
                {
                    scriptlines.Add(line);
                    continue;
                }

                if (line == "{" || line == "}")
                    continue;

                // Flow control statements
                if (words[0] == "if")
                {
                    collectingBlock = true;
                    blockLevel = level;
                    line = string.Join(" ", words, 1, words.Length - 1);
                    // The condition is the rest of the line after "if", and its result also starts
                    // branchTaken for the elseif and else lines that follow.
                    branchTaken = EvaluateCondition(line, nonglobalIdentifiers, localIdentifiers);
                    runBlock = branchTaken;
                }
                else if (words[0] == "elseif")
                {
                    collectingBlock = true;
                    blockLevel = level;
                    line = string.Join(" ", words, 1, words.Length - 1);

                    // A branch already taken keeps branchTaken set, so every later elseif and else in
                    // the chain is skipped. Example: for "if" false, "elseif" true, then "else",
                    // only the elseif block runs.
                    if (branchTaken)
                        runBlock = false;
                    else
                    {
                        branchTaken = EvaluateCondition(line, nonglobalIdentifiers, localIdentifiers);
                        runBlock = branchTaken;
                    }
                }
                else if (words[0] == "else")
                {
                    collectingBlock = true;
                    blockLevel = level;
                    // An else block runs only when no earlier branch of the chain was taken.
                    // branchTaken is left as it is.
                    runBlock = !branchTaken;
                }
                // Identifiers
                else if (words[0] == "var")
                {
                    // Accepts both "var name value" and "var name = value": with "=" as the third
                    // word, the value starts at the fourth, so "var %n = 1 2" stores "1 2". The
                    // value is stored without substitution. A line with only a name, or only a
                    // name and "=", changes nothing.
                    if (words.Length > 2)
                    {
                        string newval;
                        if (words[2] == "=")
                        {
                            if (words.Length < 4)
                                continue;
                            newval = string.Join(" ", words, 3, words.Length-3);
                        }
                        else
                            newval = string.Join(" ", words, 2, words.Length-2);

                        lock (localIdentifiers)
                        {
                            if (localIdentifiers.ContainsKey(words[1]))
                                localIdentifiers[words[1]] = newval;
                            else
                                localIdentifiers.Add(words[1], newval);
                        }
                    }
                }
                else if (words[0] == "set")
                {
                    // Takes the same forms as var but writes to the script-wide globals, so the
                    // value outlives this call and is seen by later aliases and events.
                    if (words.Length > 2)
                    {
                        string newval;
                        if (words[2] == "=")
                        {
                            if (words.Length < 4)
                                continue;
                            newval = string.Join(" ", words, 3, words.Length - 3);
                        }
                        else
                            newval = string.Join(" ", words, 2, words.Length - 2);
                        
                        lock (globalIdentifiers)
                        {
                            if (globalIdentifiers.ContainsKey(words[1]))
                                globalIdentifiers[words[1]] = newval;
                            else
                                globalIdentifiers.Add(words[1], newval);
                        }
                    }
                }
                else if (words[0] == "unset")
                {
                    // When a local of that name exists, only the local is removed. The global of
                    // the same name is removed only when there is no local.
                    if (words.Length > 1)
                    {
                        lock (localIdentifiers)
                        {
                            if (localIdentifiers.ContainsKey(words[1]))
                            {
                                localIdentifiers.Remove(words[1]);
                                continue;
                            }
                        }

                        lock (globalIdentifiers)
                        {
                            if (globalIdentifiers.ContainsKey(words[1]))
                                globalIdentifiers.Remove(words[1]);
                        }
                    }
                }
                else if (words[0] == "inc" || words[0] == "dec")
                {
                    // "inc name [amount]" and "dec name [amount]" use an amount of 1 when it is
                    // absent or not a float. For example, %n holding "2" becomes "1.5" after "dec
                    // %n 0.5".
                    int sign = words[0] == "inc" ? 1 : -1;
                    float modifier;

                    if (words.Length > 2)
                    {
                        if (!float.TryParse(words[2], out modifier))
                            modifier = 1;
                    }
                    else
                        modifier = 1;

                    // Only names starting with % are changed. The local is changed if present,
                    // otherwise the global, and a stored value that is not a number is left
                    // unchanged.
                    if (words.Length > 1 && words[1].Substring(0,1) == "%")
                    {
                        if (localIdentifiers.ContainsKey(words[1]))
                        {
                            float oldval;
                            if (float.TryParse(localIdentifiers[words[1]], out oldval))
                            {
                                float newval = oldval + (sign * modifier);
                                localIdentifiers[words[1]] = newval.ToString();
                            }
                        }
                        else
                        {
                            lock (globalIdentifiers)
                            {
                                if (globalIdentifiers.ContainsKey(words[1]))
                                {
                                    float oldval;
                                    if (float.TryParse(globalIdentifiers[words[1]], out oldval))
                                    {
                                        float newval = oldval + (sign * modifier);
                                        globalIdentifiers[words[1]] = newval.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                else if (words[0] == "timer")
                {
                    // Every timer line needs at least three words, counting "timer" itself.
                    if (words.Length < 3)
                        continue;
                    
                    // "timer -r name" stops the timer and takes the entry out of the table.
                    if (words[1] == "-r")
                    {
                        lock (timers)
                        {
                            if (timers.ContainsKey(words[2]))
                            {
                                timers[words[2]].Change(System.Threading.Timeout.Infinite, 0, timers[words[2]].Command);
                                timers.Remove(words[2]);
                            }
                        }
                    }
                    else
                    {
                        // The timer form is "timer name repeats interval command...". For example,
                        // "timer t1 3 1000 say hi" gives name t1, repeats 3, interval 1000 and
                        // command "say hi". A non-integer repeats or interval skips the line, and
                        // the command is passed on without substitution.
                        int interval, repeats;

                        if (words.Length < 5)
                            continue;

                        if (!int.TryParse(words[3], out interval) || !int.TryParse(words[2], out repeats))
                            continue;

                        string command = string.Join(" ", words, 4, words.Length - 4);
                        AddTimer(words[1], interval, repeats, command);
                    }
                }
                else
                {
                    // Any other line is a command. Identifiers are substituted first, then the
                    // first resulting word is the command and the rest are its arguments, so "say
                    // $1 %x" with $1 = "hi" and %x unset gives "say" with ["hi"]. A line that
                    // substitutes down to no words is skipped.
                    words = ParseString(line, nonglobalIdentifiers, localIdentifiers).Split(space, StringSplitOptions.RemoveEmptyEntries);
                    Console.WriteLine("[" + level + "] Parsing: " + line);
                    if (words.Length == 0)
                        continue;
					
                    string command = words[0];
                    int cmdlength = words.Length - 1;
                    string[] cmdargs = new string[cmdlength];
                    Array.Copy(words, 1, cmdargs, 0, cmdlength);

                    OnCommandRequest(sender, command, cmdargs);
                }
            }

            return 0;
        }

        /// <summary>
        /// The condition is split on "||" before "&amp;&amp;", so "a || b &amp;&amp; c" evaluates
        /// as a || (b &amp;&amp; c). Within one operand, the first operator found in the fixed
        /// order ==, !=, &gt;=, &lt;=, &gt;, &lt;, iswm, isreg decides. That order is why "x &gt;=
        /// 1" is never split on "&gt;".
        /// </summary>
        private bool EvaluateCondition(string condition, Dictionary<string, string> identifiers, Dictionary<string, string> localIdentifiers)
        {
            string[] split;
            // The whole condition, and then each operand, is trimmed and loses one trailing ")"
            // and one leading "(": "((a) || (b))" and "(a) || (b)" both work. Parentheses do not
            // group.
            condition = condition.Trim();
            int len = condition.Length - 1;

            if (condition.Substring(len, 1) == ")")
                condition = condition.Substring(0, len);

            if (condition.Substring(0, 1) == "(")
                condition = condition.Substring(1);

            split = condition.Split(new string[] { "||" }, StringSplitOptions.None);

            if (split.Length > 1)
            {
                foreach (string s in split)
                {
                    if (EvaluateCondition(s, identifiers, localIdentifiers))
                        return true;
                }
                return false;
            }

            split = condition.Split(new string[] { "&&" }, StringSplitOptions.None);

            if (split.Length > 1)
            {
                foreach (string s in split)
                {
                    if (!EvaluateCondition(s, identifiers, localIdentifiers))
                        return false;
                }

                return true;
            }

            // == and != compare the substituted texts as case-insensitive strings, not numbers, so
            // "1.0 == 1" is false.
            string[] comparison = condition.Split(new string[] { "==" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers).ToLower();
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers).ToLower();

                if (v1 == v2)
                    return true;
                else
                    return false;
            }

            comparison = condition.Split(new string[] { "!=" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers).ToLower();
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers).ToLower();

                if (v1 != v2)
                    return true;
                else
                    return false;
            }

            // The ordering operators require both substituted sides to parse as floats, and the
            // result is false otherwise. For example, "$1 > 3" with $1 unset compares "" with 3
            // and is false.
            comparison = condition.Split(new string[] { ">=" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers);
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers);
                float f1, f2;

                if (float.TryParse(v1, out f1) && float.TryParse(v2, out f2))
                {
                    if (f1 >= f2)
                        return true;
                    else
                        return false;
                }
                return false;
            }

            comparison = condition.Split(new string[] { "<=" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers).ToLower();
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers).ToLower();
                float f1, f2;

                if (float.TryParse(v1, out f1) && float.TryParse(v2, out f2))
                {
                    if (f1 <= f2)
                        return true;
                    else
                        return false;
                }
                return false;
            }

            comparison = condition.Split(new string[] { ">" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers).ToLower();
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers).ToLower();
                float f1, f2;

                if (float.TryParse(v1, out f1) && float.TryParse(v2, out f2))
                {
                    if (f1 > f2)
                        return true;
                    else
                        return false;
                }
                return false;
            }

            comparison = condition.Split(new string[] { "<" }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers).ToLower();
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers).ToLower();
                float f1, f2;

                if (float.TryParse(v1, out f1) && float.TryParse(v2, out f2))
                {
                    if (f1 < f2)
                        return true;
                    else
                        return false;
                }
                return false;
            }

            comparison = condition.Split(new string[] { " iswm " }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers);
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers);
                // After escaping, "*" becomes any run of characters and "?" becomes exactly one
                // character, anchored at both ends and ignoring case. So "$nick iswm bo*" is true
                // when $nick is "Bob".
                string pattern = "^" + Regex.Escape(v2).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";

                bool matches = Regex.IsMatch(
                      v1,
                      pattern,
                      RegexOptions.IgnoreCase);

                Console.WriteLine("Comparing {0} ISWM {1} == {2}", v1, v2, matches);
                return matches;
            }

            comparison = condition.Split(new string[] { " isreg " }, StringSplitOptions.None);

            if (comparison.Length > 1)
            {
                string v1 = ParseString(comparison[0].Trim(), identifiers, localIdentifiers);
                string v2 = ParseString(comparison[1].Trim(), identifiers, localIdentifiers);
                bool matches;

                try
                {
                    // The right side is treated as a regular expression that may match anywhere in
                    // the left side, ignoring case. An invalid pattern makes the condition false
                    // instead of throwing. Because ParseString rejoins words, runs of spaces in a
                    // pattern collapse to a single space.
                    matches = Regex.IsMatch(v1, v2, RegexOptions.IgnoreCase);
                    Console.WriteLine("Comparing {0} isreg {1}: {2}", v1, v2, matches);
                    return matches;
                }
                catch
                {
                    return false;
                }
            }

            // A bare value is substituted first; it is false when it is a number equal to 0, empty
            // or "$false".
            float number;
            string value = ParseString(condition.Trim(), identifiers, localIdentifiers);
            // For example, $1 = "0" gives false, while "no" is not a number and is non-empty, so
            // it gives true.
            if (float.TryParse(value, out number) ? number != 0 : (value != "" && value != "$false"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Substitution works on whole space-separated words: a word starting with $ is replaced
        /// from the caller's table, and a word starting with % is replaced from locals and then
        /// globals, with unknown names becoming empty. A word such as "$1," is looked up with its
        /// comma and usually becomes empty, while "x$1" is left as it is. Runs of spaces collapse
        /// to a single space.
        /// </summary>
        private string ParseString(string s, Dictionary<string, string> identifiers, Dictionary<string, string> localIdentifiers)
        {
            string[] space = {" "};
            string[] identifierSplit = s.Split(space, StringSplitOptions.RemoveEmptyEntries);

            int i = 0;

            foreach (string id in identifierSplit)
            {
                if (id.Substring(0, 1) == "$")
                {
                    if (identifiers.ContainsKey(id))
                        identifierSplit[i] = identifiers[id];
                    else
                        identifierSplit[i] = "";
                }
                else if (id.Substring(0, 1) == "%")
                {

                    if (localIdentifiers.ContainsKey(id))
                        identifierSplit[i] = localIdentifiers[id];
                    else
                    {
                        lock (globalIdentifiers)
                        {
                            if (globalIdentifiers.ContainsKey(id))
                                identifierSplit[i] = globalIdentifiers[id];
                            else
                                identifierSplit[i] = "";

                        }
                    }
                }

                i++;
            }

            return string.Join(" ", identifierSplit);
        }

        #endregion
    }

    /// <summary>
    /// Holds the body lines of one alias, including inner brace lines, together with the Local flag
    /// stored with it.
    /// </summary>
    public class ScriptAlias
    {
        public bool Local = false;
        public List<string> Lines;

        public ScriptAlias()
        {
            Local = false;
            Lines = new List<string>();
        }

        public ScriptAlias(List<string> lines, bool local)
        {
            Lines = lines;
            Local = local;
        }
    }

    /// <summary>
    /// Holds the body lines of one event, which CallEvent passes to ExecuteCommands.
    /// </summary>
    public class ScriptEvent
    {
        public List<string> Lines;

        public ScriptEvent()
        {
            Lines = new List<string>();
        }

        public ScriptEvent(List<string> lines)
        {
            Lines = lines;
        }
    }
}
