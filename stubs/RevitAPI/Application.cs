// Stand-in for Revit's API (RevitAPI.dll): the application services object reached as
// Document.Application.

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The Revit session as seen from a document.</summary>
    public class Application
    {
        /// <summary>Always "RevitUser" in the stand-in.</summary>
        public string Username { get; } = "RevitUser";
    }
}
