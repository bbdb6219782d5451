/*
 * Collection of sequence rows that can renumber itself after edits. GenerateAssemblyNumbers takes
 * the default view of the inner item list, defers the view's refresh, and passes that list by
 * reference to AssemblySequenceHelper.GenerateAssemblySequenceNumber. An empty collection is left
 * untouched.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using ReversibleBIMModule.Helpers;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ObservableSelectionCollection : ObservableCollection<AssemblyElementViewModel>
    {
        public ObservableSelectionCollection() : base() { }

        public ObservableSelectionCollection(List<AssemblyElementViewModel> list) : base(list) { }

        public ObservableSelectionCollection(IEnumerable<AssemblyElementViewModel> collection) : base(collection) { }

        public void GenerateAssemblyNumbers()
        {
            if (Items.Count == 0)
            {
                return;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(Items);
            using (view.DeferRefresh())
            {
                // The view's SourceCollection is the inner item list itself, so the helper numbers
                // the rows in their current order.
                List<AssemblyElementViewModel> models = view.SourceCollection as List<AssemblyElementViewModel>;
                AssemblySequenceHelper.GenerateAssemblySequenceNumber(ref models);
            }
        }
    }
}
