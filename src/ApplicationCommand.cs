/*
 * Exposes the folder holding the executing assembly and a Templates subfolder beneath it, both
 * recomputed on every read.
 */
using System.IO;
using System.Reflection;

namespace ReversibleBIMModule
{
    internal class ApplicationCommand : Interfaces.IApplicationCommand
    {
        public string TemplatesPath { get => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Templates"; }

        public string AssemblyLocation { get => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
    }
}
