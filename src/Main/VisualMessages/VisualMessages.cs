// The script engine (GhettoScript.cs) imports this namespace but uses nothing from it; a namespace
// exists only while it holds a type, so this empty class keeps it.
namespace RenriVex.Main.VisualMessages
{
    internal static class Placeholder
    {
    }
}
