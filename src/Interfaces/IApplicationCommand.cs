/*
 * Read-only contract exposing two path strings: templates path and assembly location.
 */
namespace ReversibleBIMModule.Interfaces
{
    internal interface IApplicationCommand
    {
        string TemplatesPath { get; }
        string AssemblyLocation { get; }
    }
}
