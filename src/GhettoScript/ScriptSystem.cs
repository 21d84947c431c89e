using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

// everything except scripsys and scrupdbg are user defined functions which are sent keydown/keyup etc.

namespace GhettoScript
{
    /// <summary>
    /// Holds the loaded scripts keyed by file path and a set of shared identifiers that are copied
    /// into every alias and event call.
    /// </summary>
    public class ScriptSystem
    {   

        #region Semaphores
        //semaphore
        private Dictionary<string, string> identifiers = new Dictionary<string, string>();
        //semaphore
        private Dictionary<string, Script> scripts = new Dictionary<string, Script>();
        #endregion

        //editor form
        private ScriptEditor scriptEditor = new ScriptEditor();
        // forms parent form
        private Form parentForm;
        #region Events
        // Event delegates
        public event CommandRequestDelegate OnCommandRequest;

        //delegate to update gui with loaded script info
        public event ScriptLoadedDelegate OnScriptLoaded;
        #endregion

        #region publicMembers
        /// <summary>
        /// The lock covers only the read of the reference; callers get the live dictionary and must
        /// lock it themselves while iterating.
        /// </summary>
        public Dictionary<string, Script> Scripts
        {
            get
            {
                lock (scripts)
                {
                    return scripts;
                }
            }
        }
        #endregion

        // Constructor
        public ScriptSystem(Form parentForm)
        {
            this.parentForm = parentForm;
            scriptEditor = new ScriptEditor();
            // Closing the editor usually just hides it. A user close is cancelled so the form can
            // be shown again, and when CheckSaveProgress returns true the close is always
            // cancelled.
            scriptEditor.FormClosing += new FormClosingEventHandler(
                delegate(object o, FormClosingEventArgs args)
                {
                    if (!scriptEditor.CheckSaveProgress())
                    {
                        // Hide the script editor and cancel the close if user is just closing the window
                        scriptEditor.Hide();
                        if( args.CloseReason == CloseReason.UserClosing)
                            args.Cancel = true;
                    }
                    else
                    {
                        // Cancel anyway
                        args.Cancel = true;
                    }
                });


            scriptEditor.OnScriptOpen +=new OnScriptOpenDelegate(delegate() { LoadScript(); });
            // Replacing removes the entry by name first so LoadScript takes the load path; the
            // lock is re-entrant on the same thread, so the nested lock in LoadScript does not
            // deadlock.
            scriptEditor.OnScriptReplace += new OnScriptReplaceDelegate(delegate(string scriptName, string scriptContents) {
                lock (scripts)
                {
                    if (scripts.ContainsKey(scriptName))
                    {
                        scripts[scriptName].StopTimers();
                        scripts.Remove(scriptName);
                    }
                    System.IO.File.WriteAllText(scriptName, scriptContents);
                    LoadScript(scriptName);
                }
            });
            scriptEditor.OnScriptUnload += new OnScriptLoadDelegate(delegate(string scriptName) {
                lock (scripts)
                {
                    if (scripts.ContainsKey(scriptName))
                    {
                        scripts[scriptName].StopTimers();
                        scripts.Remove(scriptName);
                    }
                    scriptEditor.FinishUnloading(scriptName);
                }
            });
            scriptEditor.OnScriptSelect += new OnScriptLoadDelegate(
                delegate(string scriptName)
                {
                    // Throws KeyNotFoundException if the selected name is not loaded.
                    scriptEditor.FinishLoading(scriptName, scripts[scriptName].RawText);
                });

        }

        // Search through scripts for alias names which match. 
        // NOTE: Currently scripts are ordered search order is random.
        public List<string> FindAlias(string alias)
        {
            // Array of scripts which contain this alias
            List<string> aliasScripts = new List<string>();

            // Make a list of scripts with that alias name
            // semaphore
            lock (scripts)
            {
                foreach (KeyValuePair<string, Script> iScript in scripts)
                {
                    if (iScript.Value.GetAlias(alias) != null)
                        aliasScripts.Add(iScript.Key);
                }
            }
            return aliasScripts;
        }
        /// <summary>
        /// Calls the alias in every script that defines it, in dictionary order, and reports
        /// ReturnNormal whatever the scripts do. Each call gets its own copy of the identifiers so
        /// one script cannot change another's.
        /// </summary>
        public KeyValuePair<ScriptResult, object> CallAlias(object sender, string aliasName, string[] args)
        {
            List<string> aliasScripts = FindAlias(aliasName);
            if (aliasScripts.Count == 0)
                return new KeyValuePair<ScriptResult,object>(ScriptResult.NotDefined, null);
            foreach (string scriptName in aliasScripts)
            {
                // A script unloaded since FindAlias is skipped.
                Script script;
                lock (scripts)
                {
                    if (!scripts.TryGetValue(scriptName, out script))
                        continue;
                }
                script.CallAlias(sender, aliasName, args, CloneIdentifiers());
            }
            return new KeyValuePair<ScriptResult,object>(ScriptResult.ReturnNormal, null );
        }



        // Search through scripts for events which match. 
        // NOTE: Currently scripts are ordered search order is random.
        public List<string> FindEvent(string eventName)
        {
            // Array of scripts which contain this alias
            List<string> eventScripts = new List<string>();

            // Make a list of scripts with that alias name
            // semaphore
            lock (scripts)
            {
                foreach (KeyValuePair<string, Script> iScript in scripts)
                {
                    if (iScript.Value.GetEvent(eventName) != null)
                        eventScripts.Add(iScript.Key);
                }
            }
            return eventScripts;
        }

        /// <summary>
        /// Returns false only when no script handles the event. The given identifiers are merged
        /// over the shared ones; for a key present in both, the given value is used.
        /// </summary>
        public bool CallEvent(object sender, string eventName, Dictionary<string, string> identifiers)
        {
            List<string> eventScripts = FindEvent(eventName);
            if (eventScripts.Count == 0)
                return false;
            foreach (string scriptName in eventScripts)
            {
                Script script;
                lock (scripts)
                {
                    if (!scripts.TryGetValue(scriptName, out script))
                        continue;
                }
                script.CallEvent(sender, eventName, CloneIdentifiers(identifiers));
            }
            return true;
        }

        /// <summary>
        /// Show the script editor widget
        /// </summary>
        public void ShowEditor()
        {
            // Goes through BeginInvoke so it can be called from any thread; the editor is shown on
            // the parent form's UI thread.
            parentForm.BeginInvoke(new ShowEditorDelegate(
                delegate(Form owner)
                {
                    // this also makes it visible
                    if (!scriptEditor.Visible)
                        scriptEditor.Show(owner);
                }), parentForm);
        }


        public ScriptStatus LoadScript()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Load Script";
            DialogResult result = dialog.ShowDialog(parentForm);
            if (result != DialogResult.Cancel)
                return LoadScript(dialog.FileName);
            else
                return ScriptStatus.LoadCanceled;
        }

        /// <summary>
        /// The file path is the script key, so loading the same path again replaces the earlier
        /// script. The old entry is removed before the file is read, so a file that is missing,
        /// unreadable or does not parse leaves that script unloaded, in the editor too.
        /// </summary>
        public ScriptStatus LoadScript(string scriptFile)
        {
            ScriptStatus status = LoadScriptFile(scriptFile);
            if (status != ScriptStatus.ScriptLoaded)
                scriptEditor.FinishUnloading(scriptFile);
            return status;
        }

        private ScriptStatus LoadScriptFile(string scriptFile)
        {
            #region Reloading Script Check
            // semaphore
            lock (scripts)
            {
                if (scripts.ContainsKey(scriptFile))
                {
                    Console.WriteLine("Reloading script: " + scriptFile);
                    scripts[scriptFile].StopTimers();
                    scripts.Remove(scriptFile);
                }
                else
                {
                    Console.WriteLine("Loading script: " + scriptFile);
                }
            }
            #endregion
            #region Loading The Script File
            if (!System.IO.File.Exists(scriptFile))
                return ScriptStatus.FileNotFound;

            string rawText;
            try
            {
                // The script file is closed even when the read fails
                using (System.IO.StreamReader inFile = new System.IO.StreamReader(scriptFile))
                    rawText = inFile.ReadToEnd();
            }
            catch
            {
                return ScriptStatus.UnknownFileError;
            }
            #endregion
            #region Loading and storing script
            // Create script and try to load it
            Script script = new Script();
            // The text is turned into ASCII bytes, so any non-ASCII character becomes '?'.
            ScriptStatus status = script.LoadScript(Encoding.ASCII.GetBytes(rawText));
            // Display error info if there is any
            if (status != ScriptStatus.ScriptLoaded)
            {
                MessageBox.Show(status + " error", "Error loading script", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Add the script to the list
                lock (scripts)
                {
                    scripts.Add(scriptFile, script);
                }
                script.OnCommandRequest += new CommandRequestDelegate(ForwardCommandRequest);
                scriptEditor.FinishLoading(scriptFile, rawText);
                scriptEditor.UpdateViewMenu();
                // Throws NullReferenceException if nothing subscribes to OnScriptLoaded.
                OnScriptLoaded(scriptFile, script.AliasCount, script.EventCount);
                // Every script gets a "load" event with empty identifiers as soon as it is stored.
                script.CallEvent(parentForm, "load", new Dictionary<string, string>());
            }
            return status;
            #endregion        
            
        }

        /// <summary>
        /// An empty iData deletes the identifier rather than storing an empty value.
        /// </summary>
        public void RegisterIdentifier(string iName, string iData)
        {
            lock (identifiers)
            {
                // Remove identifier before adding
                if (identifiers.ContainsKey(iName))
                    identifiers.Remove(iName);
                if( iData != "" )
                    identifiers.Add(iName, iData);
            }
        }

        #region privateMembers
        // semaphore
        private Dictionary<string, string> CloneIdentifiers()
        {
            return CloneIdentifiers(new Dictionary<string, string>());
        }
        // semaphore
        private Dictionary<string, string> CloneIdentifiers(Dictionary<string, string> mergeArray) 
        {
            lock (identifiers)
            {
                Dictionary<string, string> clone = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> identifier in identifiers)
                {
                    clone.Add(identifier.Key, identifier.Value);
                }
                foreach (KeyValuePair<string, string> identifier in mergeArray)
                {
                    clone[identifier.Key] = identifier.Value;
                }
                return clone;
            }
        }
        #endregion
        #region privateDelegates
        /// <summary>
        /// Forwards script command requests to OnCommandRequest, which must have a subscriber or
        /// this throws.
        /// </summary>
        private void ForwardCommandRequest(object sender, string commandName, string[] args)
        {
            OnCommandRequest(sender, commandName, args);
        }
        private delegate void ShowEditorDelegate(Form parentForm);
        #endregion
    }
}
