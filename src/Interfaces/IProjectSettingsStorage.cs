using System;
using System.Linq;

namespace ReversibleBIMModule.Interfaces
{
    /// <summary>
    /// Data is written to the </see cref="ProjectInfo"> element
    /// </summary>
    internal interface IProjectSettingsStorage
    {
        /// <summary>
        /// Gets the Reversible BIM Modules ExtensibleStorage settings object from the Revit document and returns it as a Json string
        /// </summary>
        /// <param name="revitModelData"><see cref="RevitModelData"/> used for obtaining settings and other revit info</param>
        /// <returns>Returns settings as a Json String</returns>
        string GetSettings(RevitModelData revitModelData);

        /// <summary>
        /// Write the Reversible BIM Modules settings to an ExtensibleStorage settings object in the Revit document and returns it as a Boolean value
        /// </summary>
        /// <param name="revitModelData"><see cref="RevitModelData"/> used for obtaining settings and other revit info</param>
        /// <param name="settings">Settings as Json String</param>
        /// <returns>Returns a Boolean value True or False</returns>
        bool WriteSettings(RevitModelData revitModelData, string settings);
    }
}
