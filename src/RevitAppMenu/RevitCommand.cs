/*
 * Holds settings describing one ribbon command for MenuHelper. AssemblyName defaults to this
 * assembly's file path, so buttons run classes from this add-in unless it is set otherwise.
 */
using System.Reflection;

namespace ReversibleBIMModule.RevitAppMenu
{
    class RevitCommand
    {
        internal string CommandName { get; set; }
        internal string DisplayName { get; set; }
        internal string ToolTip { get; set; }
        internal string LongDescription { get; set; }
        internal string ToolTipFile { get; set; }
        internal string ImageName { get; set; }
        internal string ClassName { get; set; }
        internal string HelpUrl { get; set; }
        internal bool AddSeparator { get; set; }
        internal string AssemblyName { get; set; } = Assembly.GetExecutingAssembly().Location;
    }
}
