/*
 * Lets the user pick a category from a tree built for a given function and returns it as a
 * hyphen-joined path such as "A-B" or "A-B-C". The constructor fills the tree and reselects the
 * previous value by splitting it on hyphens and walking down the tree. The selection-changed
 * handler remembers the last selected item. The set button turns that item and its ancestors back
 * into the path string and closes with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RbmCommon.Models;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class CategorySelectionDialog : IDisposable
    {
        public string SelectedCategory { get; private set; }

        /// <summary>
        /// Last TreeViewItem reported by the tree; stays null until the user or SelectCategory
        /// selects something.
        /// </summary>
        private TreeViewItem selectedTreeViewItem;
        public CategorySelectionDialog(string function, string previousCategory)
        {
            InitializeComponent();

            this.categoryTree.ItemsSource = RbimCategoryProvider.GetTreeViewItems(function);
            SelectCategory(previousCategory);
        }
        void SelectCategory(string category)
        {
            if (string.IsNullOrEmpty(category))
            {
                return;
            }

            // With one part, the match for it is selected. With two or three parts, the first match
            // is expanded and the second is searched only beneath it, and the third beneath that.
            var splitted = category.Split('-');
            // SearchTreeView searches the whole tree depth-first, so the first part can match an
            // item at any level, not only a top-level one.
            var rootElement = SearchTreeView(categoryTree, splitted[0]);

            if (rootElement == null)
            {
                return;
            }

            if (splitted.Length >= 2)
            {
                rootElement.IsExpanded = true;
                var newTreeViewItem = SearchTreeView(rootElement, splitted[1]);
                if (newTreeViewItem != null && splitted.Length == 3)
                {
                    newTreeViewItem.IsExpanded = true;
                    newTreeViewItem = SearchTreeView(newTreeViewItem, splitted[2]);
                }

                if (newTreeViewItem == null)
                {
                    return;
                }

                newTreeViewItem.IsSelected = true;
                newTreeViewItem.IsExpanded = true;
            }
            else
            {
                rootElement.IsSelected = true;
            }

            categoryTree.Focus();
        }
        /// <summary>
        /// Searches depth-first in pre-order: each item's header is compared as a string before its
        /// children are searched, and the first match wins, with null when nothing under item
        /// matches. For example, with siblings X (which has child B) and B, searching for B returns
        /// X's child.
        /// </summary>
        TreeViewItem SearchTreeView(ItemsControl item, string header)
        {
            TreeViewItem returnItem = null;

            foreach (TreeViewItem tempItem in item.Items)
            {
                string treeViewHeader = tempItem.Header.ToString();

                if (header == treeViewHeader)
                {
                    return tempItem;
                }

                returnItem = SearchTreeView(tempItem, header);

                if (returnItem != null)
                {
                    return returnItem;
                }
            }
            return returnItem;
        }

        /// <summary>
        /// Every top-level item counts as a root.
        /// </summary>
        bool IsParentRootNode(TreeViewItem treeViewItem)
        {
            // True when the item's parent is one of the tree's top-level items, that is, when the
            // item sits on the second level.
            return this.categoryTree.Items.Contains(treeViewItem.Parent);
        }
        private void categoryTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                var newValue = e.NewValue as TreeViewItem;
                // A cleared selection or a non-TreeViewItem value leaves the remembered item
                // unchanged.
                if (newValue != null)
                {
                    selectedTreeViewItem = newValue;
                }
            }
        }
        private void SetCategory_OnClick(object sender, RoutedEventArgs e)
        {
            if (selectedTreeViewItem == null)
            {
                MessageBox.Show(this, "Please select category first!", "Empty selection");
                return;
            }

            // An item without a TreeViewItem parent, such as one at the top level, is refused with
            // the same prompt.
            if (selectedTreeViewItem.Parent == null)
            {
                MessageBox.Show(this, "Please select category first!", "Invalid selection");
                return;
            }

            var parent = selectedTreeViewItem.Parent as TreeViewItem;

            if (parent == null)
            {
                MessageBox.Show(this, "Please select category first!", "Invalid selection");
                return;
            }

            // A direct child of a root gives "A-B". Deeper items take the grandparent as
            // the first part, e.g. "A-B-C".
            if (IsParentRootNode(selectedTreeViewItem))
            {
                this.SelectedCategory = $"{parent.Header}-{selectedTreeViewItem.Header}";
            }
            else
            {
                // Example: selecting C under B under top-level A gives root A and the result
                // "A-B-C"; an item deeper than the third level still uses only its parent and
                // grandparent.
                var root = parent.Parent as TreeViewItem;
                this.SelectedCategory = $"{root.Header}-{parent.Header}-{selectedTreeViewItem.Header}";
            }

            // Setting DialogResult closes a window shown with ShowDialog and reports true to the
            // caller.
            this.DialogResult = true;
        }
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void Dispose()
        {
        }
    }
}
