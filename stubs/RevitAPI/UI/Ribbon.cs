// Stand-in for Revit's API (RevitAPIUI.dll): the controlled application at start-up, the ribbon
// (tabs, panels, buttons) and dockable panes. They keep only what the add-in's own calls read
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
    /// The stand-in's instance keeps its own panes; nothing in it raises ViewActivated.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        private readonly UiSession session = new UiSession();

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
            session.AddPane(new DockablePane(session, id, title, data.VisibleByDefault));
        }

        /// <summary>The registered pane; throws when no pane has that id.</summary>
        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return session.GetPane(id);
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
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        /// <summary>The stand-in shows no help, so the help is not kept.</summary>
        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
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
        internal RibbonItem(ButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
        }

        public string Name { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }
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
            return new PushButton(buttonData);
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
        private bool shown;

        internal DockablePane(UiSession session, DockablePaneId id, string title, bool shown)
        {
            this.session = session;
            Id = id;
            Title = title;
            this.shown = shown;
        }

        public DockablePaneId Id { get; }

        /// <summary>Stand-in only: the title given at registration.</summary>
        public string Title { get; }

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
        Tabbed = 4,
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
        Dismiss = 1,
    }
}
