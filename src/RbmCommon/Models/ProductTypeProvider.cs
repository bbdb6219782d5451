using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The product types a user can choose, keyed by a number, with the text written to the "RBIM
    /// Product" parameter.
    /// </summary>
    public static class ProductTypeProvider
    {
        public static readonly Dictionary<int, string> ProductMapping = new Dictionary<int, string>()
        {
            [1] = "Standard product",
            [2] = "Prefabricated product",
            [3] = "Custom-made product",
            [4] = "Cast in situ"
        };
    }
}
