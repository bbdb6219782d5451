/*
 * Acts as the Revit add-in entry point. On startup it stores itself in a static field, builds the
 * ribbon menu and initializes the property pane. On shutdown it disposes the external event, if
 * one is set, and then the shared REST client. The static constructor forces TLS 1.2 and creates
 * the one RestClientAPI before any instance runs, so other classes can read it statically.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.RevitAppMenu;
using RbmCommon;
using RbmCommon.Rest;
using System.Net;

namespace ReversibleBIMModule
{
    class ReversibleBIMModuleExternalApp : IExternalApplication
    {
        internal static RestClientAPI RestClient;
        internal static int ActiveDocumentHashCode { get; set; } = -1;

        internal static ReversibleBIMModuleExternalApp ExternalApp = null;

        internal static BaseExternalEventHandler BaseExternalEventHandler { get; private set; }

        internal static ExternalEvent ExternalEvent { get; private set; }

        static ReversibleBIMModuleExternalApp()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            RestClient = new RestClientAPI();
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            ExternalEvent?.Dispose();
            RestClient.Dispose();
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            ExternalApp = this;
            MenuHelper.CreateMenu(application);
            RbimPropertyPane.InitializeRbimPaneView(application);
            return Result.Succeeded;
        }
    }
}
