namespace ReversibleBIMModule
{
    class ApplicationConstants
    {
        /// <summary>
        /// Both links currently point to the same address.
        /// </summary>
        internal const string HelpLinkAddres = "www.taldatia.example";
        internal const string ProfilePageLinkAddres = "www.taldatia.example";
    }
}
