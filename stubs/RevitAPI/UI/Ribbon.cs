// Stand-in for Revit's API (RevitAPIUI.dll): the controlled application at start-up, the ribbon
// (tabs, panels, buttons) and dockable panes. They keep what they are given so tests can read it
// back. Members marked "stand-in only" do not exist in Revit.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// The application as given to IExternalApplication.OnStartup/OnShutdown: ribbon tabs and
    /// panels, dockable panes and the ViewActivated / DockableFrameVisibilityChanged events.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        private readonly UiSession session;

        /// <summary>Stand-in only: the start-up view of a UI application; panes and events are shared with it.</summary>
        public UIControlledApplication(UIApplication uiApplication)
        {
            session = uiApplication?.Session ?? throw new ArgumentNullException(nameof(uiApplication));
        }

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged
        {
            add => session.DockableFrameVisibilityChanged += value;
            remove => session.DockableFrameVisibilityChanged -= value;
        }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated
        {
            add => session.ViewActivated += value;
            remove => session.ViewActivated -= value;
        }

        /// <summary>Adds a ribbon tab; throws when a tab with that name exists.</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new ArgumentNullException(nameof(tabName));
            }
            if (tabs.ContainsKey(tabName))
            {
                throw new ArgumentException("A tab named " + tabName + " already exists.");
            }
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        /// <summary>Adds a panel to a tab; throws when the tab is unknown or already has that panel.</summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabName is null || !tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
            {
                throw new ArgumentException("No tab named " + tabName + ".");
            }
            if (panels.Any(x => x.Name == panelName))
            {
                throw new ArgumentException("A panel named " + panelName + " already exists.");
            }
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        /// <summary>The panels of a tab.</summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (tabName is null || !tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
            {
                throw new ArgumentException("No tab named " + tabName + ".");
            }
            return panels.ToList();
        }

        /// <summary>
        /// Registers a pane: calls provider.SetupDockablePane at once; the pane is shown when the
        /// provider set VisibleByDefault.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (id is null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (provider is null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            session.AddPane(new DockablePane(session, id, title, data, data.VisibleByDefault));
        }

        /// <summary>The registered pane; throws when no pane has that id.</summary>
        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return session.GetPane(id);
        }

        /// <summary>
        /// Stand-in only: raises ViewActivated for the document's active view (by default the active
        /// document of the UI application), with the UIApplication as the sender.
        /// </summary>
        public void RaiseViewActivated(Autodesk.Revit.DB.Document document = null)
        {
            document = document ?? session.Application.ActiveUIDocument?.Document;
            session.ViewActivated?.Invoke(session.Application, new ViewActivatedEventArgs(document, document?.ActiveView));
        }
    }

    /// <summary>A ribbon panel; AddItem returns a PushButton for PushButtonData, a PulldownButton for PulldownButtonData.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Stand-in only: how many separators were added.</summary>
        public int SeparatorCount { get; private set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (itemData is null)
            {
                throw new ArgumentNullException(nameof(itemData));
            }
            if (items.Any(x => x.Name == itemData.Name))
            {
                throw new ArgumentException("An item named " + itemData.Name + " already exists in the panel.");
            }
            RibbonItem item;
            switch (itemData)
            {
                case PushButtonData pushButtonData:
                    item = new PushButton(pushButtonData);
                    break;
                case PulldownButtonData pulldownButtonData:
                    item = new PulldownButton(pulldownButtonData);
                    break;
                default:
                    throw new ArgumentException("Unsupported item data.", nameof(itemData));
            }
            items.Add(item);
            return item;
        }

        public void AddSeparator()
        {
            SeparatorCount++;
        }

        public IList<RibbonItem> GetItems()
        {
            return items.ToList();
        }
    }

    public abstract class RibbonItemData
    {
        private ContextualHelp contextualHelp;

        internal RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            this.contextualHelp = contextualHelp;
        }

        public ContextualHelp GetContextualHelp()
        {
            return contextualHelp;
        }
    }

    public abstract class ButtonData : RibbonItemData
    {
        // WPF values are kept in object fields so that the class loads where WPF is missing (Mono).
        private object image;
        private object largeImage;

        internal ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        public ImageSource Image
        {
            get => (ImageSource)image;
            set => image = value;
        }

        public ImageSource LargeImage
        {
            get => (ImageSource)largeImage;
            set => largeImage = value;
        }

        internal object ImageValue => image;

        internal object LargeImageValue => largeImage;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    /// <summary>An item on the ribbon, keeping the data it was made from.</summary>
    public abstract class RibbonItem
    {
        private readonly ContextualHelp contextualHelp;

        // WPF values are kept in object fields so that the class loads where WPF is missing (Mono).
        private object image;
        private object largeImage;

        internal RibbonItem(ButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            image = data.ImageValue;
            largeImage = data.LargeImageValue;
            contextualHelp = data.GetContextualHelp();
        }

        public string Name { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public ImageSource Image
        {
            get => (ImageSource)image;
            set => image = value;
        }

        public ImageSource LargeImage
        {
            get => (ImageSource)largeImage;
            set => largeImage = value;
        }

        public ContextualHelp GetContextualHelp()
        {
            return contextualHelp;
        }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data)
            : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data)
            : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (buttonData is null)
            {
                throw new ArgumentNullException(nameof(buttonData));
            }
            var button = new PushButton(buttonData);
            buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems()
        {
            return buttons.ToList();
        }
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    public enum ContextualHelpType
    {
        Url = 1,
        ChmFile = 2,
        ContextId = 3,
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>Identifies a dockable pane by GUID (value equality).</summary>
    public class DockablePaneId : IEquatable<DockablePaneId>
    {
        public DockablePaneId(Guid value)
        {
            Guid = value;
        }

        public Guid Guid { get; }

        public bool Equals(DockablePaneId other)
        {
            return other is not null && other.Guid == Guid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DockablePaneId);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        public static bool operator ==(DockablePaneId left, DockablePaneId right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(DockablePaneId left, DockablePaneId right)
        {
            return !(left == right);
        }
    }

    /// <summary>A registered pane. Show and Hide raise DockableFrameVisibilityChanged when the state changes.</summary>
    public class DockablePane
    {
        private readonly UiSession session;
        private readonly DockablePaneProviderData providerData;
        private bool shown;

        internal DockablePane(UiSession session, DockablePaneId id, string title, DockablePaneProviderData providerData, bool shown)
        {
            this.session = session;
            Id = id;
            Title = title;
            this.providerData = providerData;
            this.shown = shown;
        }

        public DockablePaneId Id { get; }

        /// <summary>Stand-in only: the title given at registration.</summary>
        public string Title { get; }

        /// <summary>Stand-in only: what the provider set up at registration.</summary>
        public DockablePaneProviderData ProviderData => providerData;

        public void Show()
        {
            SetShown(true);
        }

        public void Hide()
        {
            SetShown(false);
        }

        public bool IsShown()
        {
            return shown;
        }

        private void SetShown(bool value)
        {
            if (shown == value)
            {
                return;
            }
            shown = value;
            session.OnVisibilityChanged(this);
        }
    }

    public class DockablePaneProviderData
    {
        // Kept in an object field so that the class loads where WPF is missing (Mono).
        private object frameworkElement;

        public System.Windows.FrameworkElement FrameworkElement
        {
            get => (System.Windows.FrameworkElement)frameworkElement;
            set => frameworkElement = value;
        }

        public DockablePaneState InitialState { get; set; }

        public bool VisibleByDefault { get; set; } = true;

        public EditorInteraction EditorInteraction { get; set; }
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Tabbed;

        public DockablePaneId TabBehind { get; set; }
    }

    public enum DockPosition
    {
        Top = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        Tabbed = 4,
        Floating = 5,
    }

    public class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            /// <summary>The Properties palette (the GUID is the stand-in's own).</summary>
            public static DockablePaneId PropertiesPalette => new DockablePaneId(new Guid("00000000-0000-0000-0000-0000000000f1"));
        }
    }

    public class EditorInteraction
    {
        public EditorInteraction(EditorInteractionType type)
        {
            InteractionType = type;
        }

        public EditorInteractionType InteractionType { get; }
    }

    public enum EditorInteractionType
    {
        KeepAlive = 0,
        Dismiss = 1,
    }
}
