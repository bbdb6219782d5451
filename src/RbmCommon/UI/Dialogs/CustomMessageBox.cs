/*
 * Shows a message or a yes/no question in a small WPF window built in code, and blocks the caller
 * until the window closes. Each public method creates a fresh MessageWindow, gives it an owner and
 * calls ShowDialog. The owner is either a WPF Window or a native handle set through SetOwner.
 * ShowQuestion then reads the Answer that a button or the Escape key stored before the window
 * closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RbmCommon.UI.Dialogs
{
    /// <summary>
    /// Message box of the add-in: a small modal WPF window owned either by a WPF window or by a
    /// native window handle (the Revit main window), which it blocks while it is open.
    /// </summary>
    public static class CustomMessageBox
    {
        public static void Show(Window owner, string text, string caption, MessageBoxImage icon)
        {
            // Show ignores Answer, so Escape, OK and the title bar's close button all end it the
            // same way.
            MessageWindow messageWindow = new MessageWindow(text, caption, icon, false);
            messageWindow.Owner = owner;
            // This overrides the CenterScreen chosen in the constructor, and it has to be set
            // before ShowDialog to take effect.
            messageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            messageWindow.ShowDialog();
        }

        public static void Show(IntPtr ownerHandle, string text, string caption, MessageBoxImage icon)
        {
            MessageWindow messageWindow = new MessageWindow(text, caption, icon, false);
            SetOwner(messageWindow, ownerHandle);
            messageWindow.ShowDialog();
        }

        /// <summary>
        /// Yes gives true, No (or Escape) gives false, closing the window gives null.
        /// </summary>
        public static bool? ShowQuestion(IntPtr ownerHandle, string text, string caption, MessageBoxImage icon)
        {
            MessageWindow messageWindow = new MessageWindow(text, caption, icon, true);
            SetOwner(messageWindow, ownerHandle);
            // ShowDialog returns only after the window has closed, so Answer is final when it is
            // read below.
            messageWindow.ShowDialog();
            return messageWindow.Answer;
        }

        private static void SetOwner(Window window, IntPtr ownerHandle)
        {
            // WindowInteropHelper.Owner takes a Win32 handle, so a non-WPF main window can own
            // this WPF window; it must be set before ShowDialog.
            new WindowInteropHelper(window).Owner = ownerHandle;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private sealed class MessageWindow : Window
        {
            internal MessageWindow(string text, string caption, MessageBoxImage icon, bool isQuestion)
            {
                Title = caption;
                // The window takes the size of its content; the text below is capped at 560 wide
                // and 480 high with a vertical scroll bar, so long text scrolls instead of
                // enlarging the window.
                SizeToContent = SizeToContent.WidthAndHeight;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;

                Grid grid = new Grid { Margin = new Thickness(12) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Column 0 fits the 32-pixel icon and column 1 takes the rest for the text; row 1
                // fits the buttons across both columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                grid.Children.Add(new Image
                {
                    Source = GetIconImage(icon),
                    Width = 32,
                    Height = 32,
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalAlignment = VerticalAlignment.Top
                });

                ScrollViewer textViewer = new ScrollViewer
                {
                    Content = new TextBlock { Text = text ?? string.Empty, TextWrapping = TextWrapping.Wrap, MaxWidth = 560 },
                    MaxHeight = 480,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };
                Grid.SetColumn(textViewer, 1);
                grid.Children.Add(textViewer);

                StackPanel buttons = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 12, 0, 0)
                };
                if (isQuestion)
                {
                    // Only the button whose answer is true (Yes, or OK) is the default, so Enter
                    // chooses it; No needs a click or Escape.
                    buttons.Children.Add(CreateButton("Yes", true));
                    buttons.Children.Add(CreateButton("No", false));
                }
                else
                {
                    buttons.Children.Add(CreateButton("OK", true));
                }
                Grid.SetRow(buttons, 1);
                Grid.SetColumnSpan(buttons, 2);
                grid.Children.Add(buttons);

                Content = grid;
                PreviewKeyDown += OnPreviewKeyDown;
            }

            /// <summary>
            /// The button pressed: true for Yes or OK, false for No; null when the window was
            /// closed without one.
            /// </summary>
            internal bool? Answer { get; private set; }

            private Button CreateButton(string label, bool answer)
            {
                Button button = new Button
                {
                    Content = label,
                    Width = 80,
                    Margin = new Thickness(8, 0, 0, 0),
                    IsDefault = answer
                };
                // The lambda captures answer, so each button closes the window with its own value.
                button.Click += (sender, e) => CloseWith(answer);
                return button;
            }

            private void OnPreviewKeyDown(object sender, KeyEventArgs e)
            {
                // Escape is caught in the tunnelling preview phase, before the focused control
                // sees it, and always answers false, even in an OK box.
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    CloseWith(false);
                }
            }

            /// <summary>
            /// Answer is stored before Close so that it is in place when ShowDialog returns;
            /// closing through the title bar skips this and leaves Answer null.
            /// </summary>
            private void CloseWith(bool answer)
            {
                Answer = answer;
                Close();
            }

            private static ImageSource GetIconImage(MessageBoxImage icon)
            {
                System.Drawing.Icon systemIcon;
                // Hand and Stop share Error's value and Exclamation shares Warning's, so they map
                // the same way; Question, None and any other value show the information icon.
                switch (icon)
                {
                    case MessageBoxImage.Error:
                        systemIcon = System.Drawing.SystemIcons.Error;
                        break;
                    case MessageBoxImage.Warning:
                        systemIcon = System.Drawing.SystemIcons.Warning;
                        break;
                    default:
                        systemIcon = System.Drawing.SystemIcons.Information;
                        break;
                }
                // Int32Rect.Empty converts the whole icon rather than a part of it.
                return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
