/*
 * Holds the ribbon tab, panel and dialog caption strings, all three set to the same text.
 */
namespace ReversibleBIMModule
{
    class ReversibleBIMModuleInfo
    {
        internal static string RIBBON_PANEL_NAME = "Reversible BIM Module";
        internal static string TAB_NAME = "Reversible BIM Module";
        internal static string MESSAGE_DIALOG_CAPTION = "Reversible BIM Module";
    }
}
