namespace ReversibleBIMModule
{
    /// <summary>
    /// Holds the Revit release this build of the module targets.
    /// </summary>
    static class RevitClientInfo
    {
        /// <summary> This is the build version of REVIT_VERSION currently </summary>
        internal static readonly string RevitVersion = "2021";
    }
}
