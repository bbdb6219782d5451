using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using RbmCommon.UI.ViewModels;

namespace RbmCommon.UI.Dialogs
{
    /// <summary>
    /// Progress window that runs on its own STA thread while the work runs on Revit's thread. It
    /// polls the shared ProgressFormData, and closes itself when CancelRequested is set or, with
    /// CloseOnMax, when ProgressStep reaches ProgressMax.
    /// </summary>
    public partial class ProgressForm : Window
    {
        private readonly ProgressFormData data;
        private readonly DispatcherTimer timer;
        private bool closingFromData;

        public ProgressForm(ProgressFormData data)
        {
            this.data = data;
            InitializeComponent();

            timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += (sender, e) => Refresh();
            Loaded += (sender, e) =>
            {
                PlaceOverRevit();
                Refresh();
                timer.Start();
            };
            Closing += OnClosing;
            Closed += (sender, e) => timer.Stop();
        }

        /// <summary>
        /// {Left, Top, Right, Bottom} of the Revit main window in screen pixels. The form centres
        /// itself on it; without it the form is centred on the screen.
        /// </summary>
        public int[] RevitRectangle { get; set; }

        private void PlaceOverRevit()
        {
            if (RevitRectangle == null)
            {
                return;
            }

            Matrix fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            Point topLeft = fromDevice.Transform(new Point(RevitRectangle[0], RevitRectangle[1]));
            Point bottomRight = fromDevice.Transform(new Point(RevitRectangle[2], RevitRectangle[3]));

            Left = (topLeft.X + bottomRight.X - ActualWidth) / 2;
            Top = (topLeft.Y + bottomRight.Y - ActualHeight) / 2;
        }

        private void Refresh()
        {
            if (data.CancelRequested || (data.CloseOnMax && data.ProgressStep >= data.ProgressMax))
            {
                closingFromData = true;
                timer.Stop();
                Close();
                return;
            }

            progressTextBlock.Text = data.ProgressText;
            progressBar.IsIndeterminate = data.IsIndeterminate;
            progressBar.Maximum = data.ProgressMax;
            progressBar.Value = data.ProgressStep;
            cancelButton.IsEnabled = data.IsCancelEnabled;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            data.CancelRequested = true;
            cancelButton.IsEnabled = false;
        }

        /// <summary>
        /// Closing the window by hand counts as Cancel, and is refused while cancelling is
        /// disabled, because the work goes on regardless.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (closingFromData)
            {
                return;
            }

            if (data.IsCancelEnabled)
            {
                data.CancelRequested = true;
                timer.Stop();
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
