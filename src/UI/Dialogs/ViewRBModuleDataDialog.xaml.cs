/*
 * Shows a WPF dialog bound to the view model the caller passes in, and copies the data grid's
 * selection into that view model each time it changes; disposing drops the view model reference
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ViewRBModuleDataDialog.xaml
    /// </summary>
    public partial class ViewRBModuleDataDialog : Window, IDisposable
    {    
        private ViewRBModuleDataViewModel viewModel;

        public ViewRBModuleDataDialog(ViewRBModuleDataViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The view model becomes the data context before the XAML loads, so its bindings see
            // it from the start.
            this.DataContext = this.viewModel;
            this.InitializeComponent();
        }

        public void Dispose()
        {
            this.viewModel = null;
            this.Close();
        }

        private void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            List<SingleConnectionViewModel> SelectedRows = new List<SingleConnectionViewModel>();
            // Each selected item is cast to SingleConnectionViewModel, and a new list is assigned
            // on every change.
            foreach (SingleConnectionViewModel selectedItem in (sender as DataGrid).SelectedItems)
            { SelectedRows.Add(selectedItem); }
            this.viewModel.SelectedRows = SelectedRows;
        }
    }
}
