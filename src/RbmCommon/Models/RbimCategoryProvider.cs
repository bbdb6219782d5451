/*
 * Maps each element function text to its categories and each category's subcategories, and turns
 * one function's entry into a WPF TreeView item tree for picking an RBIM category.
 * GetTreeViewItems looks the function up in this fixed table, makes one expanded root, adds a
 * child item per category and a grandchild item per subcategory, then returns the root in a
 * one-item list. The table is static and is only read after type initialization, so every call
 * shares it, while each call builds new TreeViewItem objects, as a WPF element can sit under only
 * one parent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RbmCommon.Models
{
    /// <summary>
    /// The RBIM category tree for each element function. The "RBIM Category" parameter holds the
    /// headers of a path joined by '-', "Root-Category" or "Root-Category-Subcategory", so no
    /// header contains '-'.
    /// </summary>
    public static class RbimCategoryProvider
    {
        /// <summary>
        /// One shared empty array for every category without subcategories, so the inner loop adds
        /// nothing and such a category item has no children.
        /// </summary>
        private static readonly string[] NoSubcategories = new string[0];

        /// <summary>
        /// Categories and their subcategories, keyed by the element function text of
        /// CommonRevitAPIMethods.GetElementFunction.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string[]>> CategoriesByFunction = new Dictionary<string, Dictionary<string, string[]>>()
        {
            ["Load-bearing"] = new Dictionary<string, string[]>()
            {
                ["Foundations"] = new[] { "Footings", "Piles" },
                ["Columns"] = NoSubcategories,
                ["Beams"] = NoSubcategories,
                ["Structural walls"] = NoSubcategories,
                ["Structural floors"] = new[] { "Slabs", "Joists" },
                ["Roof structure"] = new[] { "Trusses", "Rafters" }
            },
            ["Enclosing"] = new Dictionary<string, string[]>()
            {
                ["External walls"] = new[] { "Curtain walls", "Masonry walls", "Cladding" },
                ["Windows"] = NoSubcategories,
                ["External doors"] = NoSubcategories,
                ["Roofs"] = new[] { "Roof covering", "Roof insulation" }
            },
            ["Partitioning"] = new Dictionary<string, string[]>()
            {
                ["Internal walls"] = new[] { "Stud walls", "Masonry partitions" },
                ["Internal doors"] = NoSubcategories,
                ["Ceilings"] = NoSubcategories,
                ["Floor finishes"] = NoSubcategories
            },
            ["Installation Services"] = new Dictionary<string, string[]>()
            {
                ["Heating and ventilation"] = new[] { "Ducts", "Radiators" },
                ["Plumbing"] = new[] { "Pipes", "Sanitary fixtures" },
                ["Electrical"] = new[] { "Cables", "Lighting" }
            },
            ["Intermediary"] = new Dictionary<string, string[]>()
            {
                ["Connectors"] = new[] { "Brackets", "Anchors" },
                ["Fasteners"] = new[] { "Bolts", "Screws" },
                ["Supports"] = NoSubcategories
            },
            ["Multifunctional"] = new Dictionary<string, string[]>()
            {
                ["Modules"] = NoSubcategories,
                ["Sandwich panels"] = NoSubcategories,
                ["Integrated facade units"] = NoSubcategories
            },
            ["Vertical Communication"] = new Dictionary<string, string[]>()
            {
                ["Stairs"] = new[] { "Flights", "Landings" },
                ["Ramps"] = NoSubcategories,
                ["Elevators"] = NoSubcategories,
                ["Shafts"] = NoSubcategories
            },
            ["Equipment"] = new Dictionary<string, string[]>()
            {
                ["Furniture"] = NoSubcategories,
                ["Kitchen equipment"] = NoSubcategories,
                ["Appliances"] = NoSubcategories
            }
        };

        /// <summary>
        /// Builds the tree for a function: a single root item (the function, with '-' replaced by a
        /// space) whose children are the categories and whose grandchildren are the subcategories.
        /// Call it on the UI thread.
        /// </summary>
        public static IEnumerable GetTreeViewItems(string elementFunction)
        {
            // Only the displayed header loses its '-', so "Load-bearing" shows as "Load bearing"
            // and keeps the rule that no header contains '-'. The lookup below still uses the
            // unchanged function text, and a null function throws here already.
            TreeViewItem root = new TreeViewItem { Header = elementFunction.Replace('-', ' '), IsExpanded = true };

            // Any function text that is not one of the eight keys, such as an empty string, throws
            // KeyNotFoundException instead of giving an empty tree.
            foreach (KeyValuePair<string, string[]> category in CategoriesByFunction[elementFunction])
            {
                TreeViewItem categoryItem = new TreeViewItem { Header = category.Key };

                foreach (string subcategory in category.Value)
                {
                    categoryItem.Items.Add(new TreeViewItem { Header = subcategory });
                }

                root.Items.Add(categoryItem);
            }

            // The root is wrapped in a list because an items source takes a collection, and the
            // single root then shows as the top level of the tree.
            return new List<TreeViewItem> { root };
        }
    }
}
