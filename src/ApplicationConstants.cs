/*
 * Holds two internal link address constants that share one value.
 */
namespace ReversibleBIMModule
{
    class ApplicationConstants
    {
        internal const string HelpLinkAddress = "www.taldatia.example";
        internal const string ProfilePageLinkAddress = "www.taldatia.example";
    }
}
