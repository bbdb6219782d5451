/*
 * Adapts the single external event to changing work: Execute forwards to ExecuteAction, which must
 * be assigned before the event is raised.
 */
using Autodesk.Revit.UI;

namespace ReversibleBIMModule.Handlers
{
    internal class BaseExternalEventHandler : IExternalEventHandler
    {
        private IExternalEventHandler executeAction;

        public IExternalEventHandler ExecuteAction { get => executeAction; set => executeAction = value; }

        public void Execute(UIApplication app)
        {
            ExecuteAction.Execute(app);
        }

        public string GetName()
        {
            return $"ReversibleBIMModule {RevitClientInfo.RevitVersion}";
        }
    }
}
