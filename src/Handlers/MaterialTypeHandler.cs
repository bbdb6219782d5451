/*
 * Assigns one material name to the element types found among the selected physical elements. The
 * unique types are collected before the dialog, the dialog lists materials without additional
 * hazards, and the final name is built from the chosen material together with the
 * hazardous-coating and hazard-marking options.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.Handlers
{
    internal class MaterialTypeHandler
    {
        /// <summary>
        /// Sets material type for model physical elements.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result SetMaterialType(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            var selectedElements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);
            if (selectedElements.Count() == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Select elements first!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            // The types are collected before the dialog, so a cancelled dialog still costs this
            // lookup. The material is later set on these types, not on the selected elements
            // directly.
            var elementTypes = MaterialTypeHelper.GetUniqueTypes(revitModelData, selectedElements);
            MaterialDialogViewModel viewModel = new MaterialDialogViewModel(MaterialProvider.GetMaterialsWithoutAdditionalHazards());
            using (MaterialDialog dialog = new MaterialDialog(viewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                if (dialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }
            MaterialTypeHelper.SetMaterials(revitModelData,
                viewModel.SelectedMaterial.GetMaterialName(viewModel.UseMaterialWithHazardousCoating, viewModel.MarkMaterialAsHazardous),
                elementTypes);

            selectedElements = null;
            elementTypes = null;
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
