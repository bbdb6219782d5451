// Stand-in for Revit's API (RevitAPIUI.dll): the UI application, documents, commands, external
// events, selection and the UI events. Members marked "stand-in only" do not exist in Revit; they
// let tests build a session.

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded = 0,
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    /// <summary>What Revit passes to IExternalCommand.Execute.</summary>
    public class ExternalCommandData
    {
        public UIApplication Application { get; }
    }

    /// <summary>
    /// The running Revit session seen from the UI. Stand-in: made over an active UIDocument (or
    /// null); no pane is registered in it (a UIControlledApplication keeps its own).
    /// </summary>
    public class UIApplication
    {
        /// <summary>Stand-in only: a session whose active document is <paramref name="activeUIDocument"/> (may be null).</summary>
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
            Session = new UiSession();
        }

        /// <summary>Getter as in Revit (null when no document is open); the setter is stand-in only.</summary>
        public UIDocument ActiveUIDocument { get; set; }

        /// <summary>Getter as in Revit; the setter is stand-in only (default IntPtr.Zero).</summary>
        public IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;

        /// <summary>Getter as in Revit; the setter is stand-in only (default 0, 0, 1920, 1080).</summary>
        public Rectangle MainWindowExtents { get; set; } = new Rectangle(0, 0, 1920, 1080);

        public event EventHandler<IdlingEventArgs> Idling;

        internal UiSession Session { get; }

        /// <summary>The registered pane; throws when no pane has that id.</summary>
        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return Session.GetPane(id);
        }
    }

    /// <summary>The session's dockable panes and UI-level events (not part of Revit's API).</summary>
    internal class UiSession
    {
        private readonly Dictionary<DockablePaneId, DockablePane> panes = new Dictionary<DockablePaneId, DockablePane>();

        internal EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged { get; set; }

        internal EventHandler<ViewActivatedEventArgs> ViewActivated { get; set; }

        internal void AddPane(DockablePane pane)
        {
            if (panes.ContainsKey(pane.Id))
            {
                throw new ArgumentException("A dockable pane with this id is already registered.");
            }
            panes.Add(pane.Id, pane);
        }

        internal DockablePane GetPane(DockablePaneId id)
        {
            if (id is null || !panes.TryGetValue(id, out DockablePane pane))
            {
                throw new ArgumentException("No dockable pane with this id is registered.");
            }
            return pane;
        }

        internal void OnVisibilityChanged(DockablePane pane)
        {
            DockableFrameVisibilityChanged?.Invoke(null, new DockableFrameVisibilityChangedEventArgs(pane.Id, pane.IsShown()));
        }
    }

    /// <summary>A document open in the UI, with its selection (shared by every UIDocument over the same document).</summary>
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; }

        public Autodesk.Revit.UI.Selection.Selection Selection { get; }

        public View ActiveView => Document.ActiveView;
    }

    public enum ExternalEventRequest
    {
        Accepted = 0,
        Pending = 1,
    }

    /// <summary>
    /// An external event. Raise queues it (process-wide, once: raising it again while queued gives
    /// Pending). The stand-in is never idle as Revit is, so queued handlers do not run here.
    /// Dispose drops a queued request; the event stays usable.
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> queue = new List<ExternalEvent>();

        private ExternalEvent()
        {
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler is null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            return new ExternalEvent();
        }

        public ExternalEventRequest Raise()
        {
            lock (queue)
            {
                if (queue.Contains(this))
                {
                    return ExternalEventRequest.Pending;
                }
                queue.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        public void Dispose()
        {
            lock (queue)
            {
                queue.Remove(this);
            }
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The selection of a document: a set of element ids.</summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>A fresh collection of the selected ids.</summary>
        public ICollection<ElementId> GetElementIds()
        {
            return document.Selection.ToList();
        }

        /// <summary>Replaces the selection; null ids and ids not in the document are left out.</summary>
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            if (elementIds is null)
            {
                throw new ArgumentNullException(nameof(elementIds));
            }
            document.Selection = elementIds.Where(x => document.GetElement(x) is not null).Distinct().ToList();
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        public Document Document { get; }

        public View CurrentActiveView { get; }
    }

    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        internal DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool dockableFrameShown)
        {
            PaneId = paneId;
            DockableFrameShown = dockableFrameShown;
        }

        public DockablePaneId PaneId { get; }

        public bool DockableFrameShown { get; }
    }
}
