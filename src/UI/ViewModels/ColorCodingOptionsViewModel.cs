/*
 * Holds the choice made in a color-coding dialog. A radio-button index picks one of five
 * strategies, and the OK and Cancel commands set DialogResult to true or false. SelectedStrategy
 * maps the stored index into a fixed array, so the array order must match the order of the radio
 * buttons.
 */
using RbmCommon;
using RbmCommon.UI;
using ReversibleBIMModule.Models;
using System;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ColorCodingOptionsViewModel : ViewModelBase
    {
        private int selectedRadioButton;

        private ColorCodingStrategy[] ColorCodingStrategies { get; set; }

        public ColorCodingStrategy SelectedStrategy
        {
            get
            {
                return ColorCodingStrategies[selectedRadioButton];
            }
        }

        public ICommand SelectedColorCodingCommand { get; private set; }

        public ICommand ButtonOkClickCommand { get; set; }

        public ICommand ButtonCancelClickCommand { get; set; }

        public ColorCodingOptionsViewModel()
        {
            WindowTitle = "Color Coding";
            // The index starts at 0, so NumberOfConnections is selected until a radio button
            // command runs.
            ColorCodingStrategies = new ColorCodingStrategy[]
            {
                ColorCodingStrategy.NumberOfConnections,
                ColorCodingStrategy.DisassemblyStep,
                ColorCodingStrategy.ReusePotential,
                ColorCodingStrategy.AssemblySequence,
                ColorCodingStrategy.HazardType
            };
            SelectedColorCodingCommand = new RelayCommand(selectedColorCodingChanged_Execute);
            ButtonOkClickCommand = new RelayCommand(onButtonOkClick_Execute);
            ButtonCancelClickCommand = new RelayCommand(onButtonCancelClick_Execute);
        }

        private void selectedColorCodingChanged_Execute(object obj)
        {
            // Convert.ToInt32 accepts a numeric string parameter, so "3" selects AssemblySequence.
            // An index outside 0 to 4 is stored anyway and makes SelectedStrategy throw when read.
            selectedRadioButton = Convert.ToInt32(obj);
        }

        private void onButtonCancelClick_Execute(object obj)
        {
            DialogResult = false;
        }

        private void onButtonOkClick_Execute(object obj)
        {
            DialogResult = true;
        }
    }
}
