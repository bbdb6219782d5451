/*
 * Five color-coding options, numbered implicitly from zero in declared order.
 */
namespace ReversibleBIMModule.Models
{
    public enum ColorCodingStrategy
    {
        NumberOfConnections,
        DisassemblyStep,
        ReusePotential,
        AssemblySequence,
        HazardType
    }
}
