namespace GhettoScript
{
    /// <summary>
    /// A script line to run: the first word and the words after it.
    /// </summary>
    public delegate void CommandRequestDelegate(object sender, string commandName, string[] args);
    public delegate void ScriptLoadedDelegate(string scriptName, int aliasCount, int eventCount);

    // Raised by the script editor's menu.
    public delegate void OnScriptOpenDelegate();
    public delegate void OnScriptReplaceDelegate(string scriptName, string scriptContents);
    public delegate void OnScriptLoadDelegate(string scriptName);

    public enum ScriptStatus
    {
        ScriptLoaded,
        FileNotFound,
        UnknownFileError,
        LoadCanceled,
        UnknownSectionType,
        InvalidDefinition,
        DuplicateDefinition
    }

    /// <summary>
    /// The section keywords of a script are these names, in any case.
    /// </summary>
    public enum ScriptSectionType
    {
        Alias,
        Event
    }

    public enum ScriptResult
    {
        NotDefined,
        ReturnNormal
    }
}
