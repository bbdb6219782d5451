/*
 * Builds the add-in's ribbon from RevitMenuItem.Items. It creates one tab and one panel, then
 * turns each entry's command list into either a single push button or a pulldown. For a pulldown,
 * the first command supplies the label and the remaining commands become its push buttons. Button
 * data is filled from RevitCommand fields, with images loaded from embedded PNG resources in 32
 * and 16 pixel sizes. CreateMenu creates the tab unconditionally, so it is meant to run once at
 * startup.
 */
using Autodesk.Revit.UI;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace ReversibleBIMModule.RevitAppMenu
{
    class MenuHelper
    {
        internal static readonly string TabName = ReversibleBIMModuleInfo.TAB_NAME;
        internal static readonly string RibbonPanelName = ReversibleBIMModuleInfo.RIBBON_PANEL_NAME;

        internal static void CreateMenu(UIControlledApplication application)
        {
            // The tab is created first because the panel is then added under this same tab name.
            application.CreateRibbonTab(TabName);
            RibbonPanel ribbonPanel = application.CreateRibbonPanel(TabName, RibbonPanelName);
            PulldownButton pulldownButton = null;
            if (ribbonPanel != null)
            {
                // Each entry's Value is a list of RevitCommand, and every list needs at least one
                // command because element 0 is read on both paths. With three commands, for
                // example, element 0 labels a pulldown and elements 1 and 2 become its two
                // buttons.
                foreach (var item in RevitMenuItem.Items)
                {
                    if (item.Value.Count == 1)
                    {
                        AddPushButton(ribbonPanel, item.Value[0]);
                        // A separator follows the standalone button only when its own command asks
                        // for one.
                        if (item.Value[0].AddSeparator)
                        {
                            ribbonPanel.AddSeparator();
                        }
                        continue;
                    }
                    // The first command only labels the pulldown, so its ClassName and
                    // AssemblyName are not used, because pulldown data takes just a name and text.
                    pulldownButton = AddPullDownButton(ribbonPanel, item.Value[0]);
                    for (int i = 1; i < item.Value.Count; i++)
                    {
                        AddPushButton(pulldownButton, item.Value[i]);
                    }
                    // The pulldown's separator is decided by its first command alone, so
                    // AddSeparator on the later commands in the list has no effect.
                    if (item.Value[0].AddSeparator)
                    {
                        ribbonPanel.AddSeparator();
                    }
                }
            }
        }

        internal static readonly string Location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        
        /// <summary>
        /// AddItem returns a general ribbon item, so it is cast to the concrete type that matches
        /// the data passed in.
        /// </summary>
        static PulldownButton AddPullDownButton(RibbonPanel ribbonPanel, RevitCommand commandInfo)
        {
            PulldownButtonData pulldownButtonData = CreatePullDownButtonData(commandInfo);
            return (PulldownButton)ribbonPanel.AddItem(pulldownButtonData);
        }

        static PushButton AddPushButton(RibbonPanel ribbonPanel, RevitCommand commandInfo)
        {
            PushButtonData pushButtonData = CreatePushButtonData(commandInfo);
            return (PushButton)ribbonPanel.AddItem(pushButtonData);
        }

        /// <summary>
        /// This overload places the button inside an existing pulldown rather than directly on the
        /// panel.
        /// </summary>
        static PushButton AddPushButton(PulldownButton pulldownButton, RevitCommand commandInfo)
        {
            PushButtonData pushButtonData = CreatePushButtonData(commandInfo);
            return pulldownButton.AddPushButton(pushButtonData);
        }


        static PulldownButtonData CreatePullDownButtonData(RevitCommand commandInfo)
        {
            PulldownButtonData pulldownButtonData = new PulldownButtonData(commandInfo.CommandName, commandInfo.DisplayName);
            pulldownButtonData.ToolTip = commandInfo.ToolTip;
            // Both sizes are looked up from the same base name, and a missing resource leaves that
            // image null.
            if (!string.IsNullOrEmpty(commandInfo.ImageName))
            {
                pulldownButtonData.LargeImage = GetImage(commandInfo.ImageName, true);
                pulldownButtonData.Image = GetImage(commandInfo.ImageName, false);
            }
            if (!string.IsNullOrEmpty(commandInfo.HelpUrl))
            {
                pulldownButtonData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, commandInfo.HelpUrl));
            }
            if (!string.IsNullOrEmpty(commandInfo.LongDescription))
            {
                pulldownButtonData.LongDescription = commandInfo.LongDescription;
            }
            return pulldownButtonData;
        }

        /// <summary>
        /// Unlike the pulldown data, this binds the button to ClassName inside AssemblyName, which
        /// Revit loads and runs when the button is clicked.
        /// </summary>
        static PushButtonData CreatePushButtonData(RevitCommand commandInfo)
        {
            PushButtonData pushButtonData = new PushButtonData(commandInfo.CommandName, commandInfo.DisplayName, commandInfo.AssemblyName, commandInfo.ClassName);
            pushButtonData.ToolTip = commandInfo.ToolTip;
            if (!string.IsNullOrEmpty(commandInfo.ImageName))
            {
                pushButtonData.LargeImage = GetImage(commandInfo.ImageName, true);
                pushButtonData.Image = GetImage(commandInfo.ImageName, false);
            }
            if (!string.IsNullOrEmpty(commandInfo.HelpUrl))
            {
                pushButtonData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, commandInfo.HelpUrl));
            }
            if (!string.IsNullOrEmpty(commandInfo.LongDescription))
            {
                pushButtonData.LongDescription = commandInfo.LongDescription;
            }
            return pushButtonData;
        }
        
        static BitmapImage GetImage(string name, bool isLarge)
        {
            try
            {
                // The resource name is built as ReversibleBIMModule.Resources plus name, size
                // suffix and .png. For name Icon and isLarge true it requests
                // ReversibleBIMModule.Resources.Icon32x32.png.
                using (Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ReversibleBIMModule.Resources." + name + (isLarge ? "32x32" : "16x16") + ".png"))
                {
                    if (imageStream != null)
                    {
                        BitmapImage imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        // The stream is disposed when the using block ends, so the image is decoded
                        // in EndInit (OnLoad) before that happens.
                        imageSource.CacheOption = BitmapCacheOption.OnLoad;
                        imageSource.StreamSource = imageStream;
                        imageSource.EndInit();
                        return imageSource;
                    }
                }
            }
            catch
            {
            }
            // This is reached when the resource is missing or decoding throws, and the caller then
            // assigns a null image.
            return null;
        }
    }
}
