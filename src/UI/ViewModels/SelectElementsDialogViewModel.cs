/*
 * Backs a dialog for choosing elements from Items. SelectedElements starts empty; this class adds
 * to it only when the user confirms with nothing selected and agrees to take all elements.
 */
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class SelectElementsDialogViewModel : ViewModelBase
    {
        public ICommand CancelButtonClickCommand { get; private set; }
        public ICommand OkButtonClickCommand { get; private set; }
        public List<ElementInfo> Items { get; set; }
        public List<ElementInfo> SelectedElements { get; private set; } = new List<ElementInfo>();

        public SelectElementsDialogViewModel(List<ElementInfo> items)
        {
            Items = items;
            CancelButtonClickCommand = new RelayCommand(x => DialogResult = false);
            OkButtonClickCommand = new RelayCommand(OkButtonClickCommand_Execute);
        }

        private void OkButtonClickCommand_Execute(object obj)
        {
            // With nothing selected the user is asked whether to take every element; any answer
            // but Yes keeps the dialog open, while Yes copies all Items into SelectedElements
            // before closing with true.
            if (SelectedElements.Count == 0)
            {
                var message = "You didn't select any element.\nDo you want to copy connections to all elements?";
                if (MessageBox.Show(message, "Empty selection",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

                Items.ForEach(x => SelectedElements.Add(x));
            }
            DialogResult = true;
        }
    }
}
