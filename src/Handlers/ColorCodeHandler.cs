/*
 * Lets the user pick a colour-coding strategy in a modal dialog and applies it to the active view
 * through ColorViewHelper. Family documents are refused with a message, and cancelling the dialog
 * leaves the view unchanged. Every path returns Succeeded, so Revit never reports this command as
 * failed.
 */
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.Handlers
{
    internal class ColorCodeHandler
    {
        internal static Result HandleModelColoring(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (revitModelData.IsFamilyDocument)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "View coloring is not available in family document!");
                return Result.Succeeded;
            }

            ColorCodingOptionsViewModel colorCodingOptionsViewModel = new ColorCodingOptionsViewModel();
            ColorCodingStrategy selectedStrategy;

            // The strategy is copied out of the view model before the using block disposes the
            // dialog.
            using (ColorCodingOptionsDialog colorCodingOptionsDialog = new ColorCodingOptionsDialog(colorCodingOptionsViewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(colorCodingOptionsDialog, revitModelData.RevitWindowHandle);

                // ShowDialog returns a nullable bool, so only an explicit false counts as cancel;
                // a null result goes on to colouring.
                if (colorCodingOptionsDialog.ShowDialog() == false)
                {
                    return Result.Succeeded;
                }

                selectedStrategy = colorCodingOptionsViewModel.SelectedStrategy;
            }

            // An enum value with no case here falls through to Succeeded without colouring
            // anything.
            switch (selectedStrategy)
            {
                case ColorCodingStrategy.NumberOfConnections:
                    ColorViewHelper.ColorByNumberOfConnections(revitModelData);
                    break;
                case ColorCodingStrategy.DisassemblyStep:
                    {
                        ColorViewHelper.ColorByDisassemblySequence(revitModelData);
                    }

                    break;
                case ColorCodingStrategy.ReusePotential:
                    {
                        ColorViewHelper.ColorByTotalRP(revitModelData);
                    }

                    break;
                case ColorCodingStrategy.AssemblySequence:
                    {
                        ColorViewHelper.ColorByAssemblySequence(revitModelData);
                    }

                    break;
                case ColorCodingStrategy.HazardType:
                    ColorViewHelper.ColorByHazardType(revitModelData);
                    break;
            }
            return Result.Succeeded;
        }
    }
}
