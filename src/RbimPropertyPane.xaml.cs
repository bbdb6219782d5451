using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using GongSolutions.Wpf.DragDrop;
using ReversibleBIMModule.UI.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using System.Linq;
namespace ReversibleBIMModule
{
    /// <summary>
    /// Interaction logic for RbimPropertyPane.xaml
    /// </summary>
    public partial class RbimPropertyPane : Page, IDockablePaneProvider
    {
        /// <summary>
        /// Null until InitializeRbimPaneView runs; SwitchVisibility and the visibility handler do
        /// nothing while it is null.
        /// </summary>
        public static RbimPropertyPane RbimPropertyPaneSingleton = null;
        private static UIApplication uiApplication;
        private static RevitModelData revitModelData;
        /// <summary>
        /// The same id registers the pane, looks it up and filters visibility events, so it must
        /// stay fixed.
        /// </summary>
        private static DockablePaneId PaneId = new DockablePaneId(Guid.Parse("{D08F9A69-B81C-4045-B277-8AA5FFE6D9C1}"));
        private static ElementId currentElementId = ElementId.InvalidElementId;
        private static UIControlledApplication uiControlledApplication;
        private static RbimPaneViewModel viewModel = new RbimPaneViewModel(); //if the datacontext is not set locally, then create instance to get rid of warnings


        public RbimPropertyPane()
        {
            // Every instance binds to the one static view model the idle listener updates.
            DataContext = viewModel;
            InitializeComponent();
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState()
            {
                DockPosition = DockPosition.Tabbed,
                TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette
            };
            data.VisibleByDefault = false;
            data.EditorInteraction = new EditorInteraction(EditorInteractionType.Dismiss);
            data.FrameworkElement.MinWidth = 220; //99% width fits to show all columns. Minor scrolling needs 220
        }

        /// <summary>
        /// Registers pane and sets it up, subscribes to events we need
        /// </summary>
        /// <param name="app"></param>
        public static void InitializeRbimPaneView(UIControlledApplication app)
        {
            if (RbimPropertyPaneSingleton != null) return; //only init once
            uiControlledApplication = app;
            RbimPropertyPaneSingleton = new RbimPropertyPane();
            uiControlledApplication.RegisterDockablePane(PaneId, "RBIM Parameters", RbimPropertyPaneSingleton);
            uiControlledApplication.DockableFrameVisibilityChanged += (object o, DockableFrameVisibilityChangedEventArgs t) =>
            {
                if (t.PaneId == PaneId) OnIdleListenerHandler(t.DockableFrameShown); //subscribe or ub to idlingevent responsible for updating the pane
            };
            uiControlledApplication.ViewActivated += HidePaneOnLoad;
        }

        /// <summary>
        /// Hides pane when loading and then deactivates this eventhandler 
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private static void HidePaneOnLoad(object o, ViewActivatedEventArgs e)
        {
            uiControlledApplication.GetDockablePane(PaneId).Hide();
            // Removing itself means only the first activated view hides the pane; later views
            // leave it as the user set it.
            uiControlledApplication.ViewActivated -= HidePaneOnLoad;
        }

        /// <summary>
        /// Subscribes or ubsubscribes to OnIdleListener if pane changes visibility
        /// </summary>
        /// <param name="isVisible"></param>
        private static void OnIdleListenerHandler(bool isVisible)
        {
            // uiApplication is only set by SwitchVisibility, so visibility changes before the
            // first toggle never subscribe to Idling.
            if (RbimPropertyPaneSingleton == null || uiApplication == null) return;
            if (isVisible)
            {
                uiApplication.Idling += OnIdleSelectionListener;
            }
            else
            {
                uiApplication.Idling -= OnIdleSelectionListener;
            }
        }

        /// <summary>
        /// Updates properties in pane
        /// If no document is active deactivates listener
        /// If one element selected updates pane content
        /// If none or more than one element is selected clears pane content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnIdleSelectionListener(object sender, IdlingEventArgs e)
        {
            // uiApplication is non-null here because the listener is only added after it is set.
            if (uiApplication.ActiveUIDocument is null)
            {
                // Once removed here, the listener only returns when the pane's visibility changes
                // again.
                uiApplication.Idling -= OnIdleSelectionListener;
                currentElementId = ElementId.InvalidElementId;
                return; //if no document is selected for some reason the pane and firing event doesnt make sense anymore
            }
            ICollection<ElementId> selectedIds = uiApplication.ActiveUIDocument.Selection.GetElementIds();
            if (selectedIds.Count != 1) //if 0 or 2+ elements are selected the pane is cleared
            {
                viewModel.RbimProperties = null;
                // Resetting the id lets reselecting the same element reload its parameters.
                currentElementId = ElementId.InvalidElementId;
                return;
            }
            if (currentElementId == selectedIds.First()) return; //dont make unnessecary updates
            currentElementId = selectedIds.First();
            // The user may have switched documents since the pane was toggled.
            if (!revitModelData.RvtDocument.Equals(uiApplication.ActiveUIDocument.Document)) revitModelData = new RevitModelData(uiApplication);
            viewModel.RbimProperties = Helpers.CommonRevitAPIMethods.GetRbimParameters(revitModelData, currentElementId);
        }


        internal static void SwitchVisibility(UIApplication uiApp)
        {
            if (RbimPropertyPaneSingleton == null) return;
            uiApplication = uiApp;
            // Rebuilt on every toggle; the idle listener reads this instance when loading
            // parameters and rebuilds it when the active document has changed.
            revitModelData = new RevitModelData(uiApp);

            // Shown hides and hidden shows; the resulting visibility event then adds or removes
            // the idle listener.
            DockablePane pane = uiApp.GetDockablePane(PaneId);
            if (pane.IsShown())
            {
                pane.Hide();
            }
            else
            {
                pane.Show();
            }
        }

    }
}
