namespace RbmCommon.Models
{
    /// <summary>
    /// Condition of an element. Unknown means not assessed.
    /// </summary>
    public enum ElementCondition
    {
        Unknown = 0,
        Good = 1,
        Fair = 2,
        Poor = 3
    }
}
