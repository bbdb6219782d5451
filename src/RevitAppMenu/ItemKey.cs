using System;

namespace ReversibleBIMModule.RevitAppMenu
{
    /// <summary>
    /// Enum of settle item keys in revit ribbon button
    /// </summary>
    internal enum ItemKey
    {
        /// <summary>
        /// Invalid comes first, so it is the default value of an uninitialised ItemKey.
        /// </summary>
        Invalid,
        CalculateConnections,
        ConnectionType,
        PartID,
        ViewElementData,
        RbimPropertyPane,
        AssemblySequence,
        Tools,
        Reporting,
        Export,
        RBIMObjectsLibrary,
        RbimExport,
        TcCalculation,
        Help

    }
}
