/*
 * Narrows a set of element ids to those whose shared RBIM parameter, found by GUID, equals a given
 * string. A missing parameter shows a warning in the Revit window and returns an empty list, and
 * so does an empty id set. Otherwise a collector limited to the given ids applies an equality
 * rule.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Helpers
{
    internal class FilterElementsByRbimParameterHelper
    {
        internal static ICollection<ElementId> FilterElements(RevitModelData revitModelData,
                                                          ICollection<ElementId> elementIds,
                                                          Guid rbimParameterGuid,
                                                          string parameterValue)
        {
            var sharedParameter = SharedParameterElement.Lookup(revitModelData.RvtDocument, rbimParameterGuid);
            if (sharedParameter == null)
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Selected parameter does not exist!\nPlease create an RBIM parameter and try again, or select a different RBIM parameter.");
                return new List<ElementId>();
            }

            // The final true makes the string comparison case-sensitive, so "Wood" does not match
            // "wood".
            ElementParameterFilter elementParameterFilter = new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(sharedParameter.Id, parameterValue, true));

            // A collector over no ids throws, and there is nothing to filter.
            if (elementIds.Count == 0)
                return new List<ElementId>();

            return new FilteredElementCollector(revitModelData.RvtDocument, elementIds).WherePasses(elementParameterFilter).ToElementIds();
        }
    }
}
