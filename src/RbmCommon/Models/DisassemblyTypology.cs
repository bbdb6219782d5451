namespace RbmCommon.Models
{
    /// <summary>
    /// Disassembly typology of an element. Invalid means not set or not recognised.
    /// </summary>
    public enum DisassemblyTypology
    {
        Invalid = 0,
        StandartSelective = 1,
        ComponentBased = 2
    }
}
