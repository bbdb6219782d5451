using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The disassembly typologies a user can choose, with the text written to the "RBIM Disassembly
    /// Typology" parameter.
    /// </summary>
    public static class ElementDisassemblyTypologyProvider
    {
        public static readonly Dictionary<DisassemblyTypology, string> DisassemblyTypologyMapping = new Dictionary<DisassemblyTypology, string>()
        {
            [DisassemblyTypology.StandartSelective] = "Standard selective",
            [DisassemblyTypology.ComponentBased] = "Component based"
        };

        /// <summary>
        /// Reads a parameter value back. Null, empty or unknown text gives Invalid.
        /// </summary>
        public static DisassemblyTypology GetTypology(string parameterValue)
        {
            foreach (KeyValuePair<DisassemblyTypology, string> typology in DisassemblyTypologyMapping)
            {
                if (typology.Value == parameterValue)
                {
                    return typology.Key;
                }
            }

            return DisassemblyTypology.Invalid;
        }
    }
}
