using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The element conditions a user can choose, with the text written to the "RBIM Element
    /// Condition" parameter.
    /// </summary>
    public static class ElementConditionProvider
    {
        public static readonly Dictionary<ElementCondition, string> ConditionMapping = new Dictionary<ElementCondition, string>()
        {
            [ElementCondition.Good] = "Good",
            [ElementCondition.Fair] = "Fair",
            [ElementCondition.Poor] = "Poor"
        };
    }
}
