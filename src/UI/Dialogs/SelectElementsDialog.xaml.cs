/*
 * Lets the user choose elements from a data grid and mirrors the grid's selection into the view
 * model's SelectedElements; disposing closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ReversibleBIMModule.UI.ViewModels;
using RbmCommon.Models;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class SelectElementsDialog : IDisposable
    {
        readonly SelectElementsDialogViewModel viewModel;
        public SelectElementsDialog(SelectElementsDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
        }

        void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = (sender as DataGrid);

            // The list is cleared and refilled from the grid's full selection on every change, so
            // it matches the grid; each selected row must be an ElementInfo or the cast throws.
            viewModel.SelectedElements.Clear();

            foreach (ElementInfo item in dataGrid.SelectedItems)
            {
                viewModel.SelectedElements.Add(item);
            }
        }
        public void Dispose()
        {
            Close();
        }
    }
}
