// Stand-in for Revit's API (RevitAPI.dll): the document, its elements by id and its undo log.
// Revit is a host program and is not rebuilt here; this is a plain in-memory model that keeps only
// what the add-in calls. Members marked "stand-in only" do not exist in Revit and let tests build models.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A model: elements by id, shared-parameter bindings, an active view and an undo log that
    /// transactions use to roll changes back.
    /// </summary>
    public class Document
    {
        private static readonly List<WeakReference<Document>> openDocuments = new List<WeakReference<Document>>();

        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private readonly List<Action> undoLog = new List<Action>();
        private readonly Dictionary<int, Category> categories = new Dictionary<int, Category>();
        private readonly Units units = new Units();
        private int nextId = 1000;

        /// <summary>
        /// Stand-in only: creates an empty document. A project document gets a ProjectInfo element;
        /// every document gets a solid fill pattern ("&lt;Solid fill&gt;") and an active 3D view
        /// ("{3D}"), as Revit's templates do.
        /// </summary>
        public Document(bool isFamilyDocument = false, Autodesk.Revit.ApplicationServices.Application application = null)
        {
            IsFamilyDocument = isFamilyDocument;
            Application = application ?? new Autodesk.Revit.ApplicationServices.Application();
            ParameterBindings = new BindingMap();
            Selection = new List<ElementId>();
            if (isFamilyDocument)
            {
                FamilyManager = new FamilyManager();
            }
            else
            {
                ProjectInformation = new ProjectInfo(this);
            }
            new FillPatternElement(this, "<Solid fill>", true);
            ActiveView = new View3D(this, "{3D}");
            lock (openDocuments)
            {
                openDocuments.RemoveAll(x => !x.TryGetTarget(out _));
                openDocuments.Add(new WeakReference<Document>(this));
            }
        }

        public bool IsFamilyDocument { get; }

        /// <summary>Always false in the stand-in.</summary>
        public bool IsWorkshared { get; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        /// <summary>Null in a family document.</summary>
        public ProjectInfo ProjectInformation { get; }

        /// <summary>Getter as in Revit; the setter is stand-in only (the document starts with a 3D view).</summary>
        public View ActiveView { get; set; }

        public BindingMap ParameterBindings { get; }

        /// <summary>Non-null only in a family document.</summary>
        public FamilyManager FamilyManager { get; }

        /// <summary>True while a Transaction is open on this document.</summary>
        internal bool IsModifiable => OpenTransaction != null;

        /// <summary>Returns the element with this id, or null for an unknown or null id.</summary>
        public Element GetElement(ElementId id)
        {
            if (id is null)
            {
                return null;
            }
            return elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;
        }

        public Units GetUnits()
        {
            return units;
        }

        /// <summary>Returns the family document of a loaded family (the same one on every call).</summary>
        public Document EditFamily(Family family)
        {
            if (family is null)
            {
                throw new ArgumentNullException(nameof(family));
            }
            if (IsFamilyDocument)
            {
                throw new InvalidOperationException("EditFamily is not available in a family document.");
            }
            return family.FamilyDocument;
        }

        /// <summary>
        /// Closes the document, which then leaves the open documents. The stand-in saves nothing;
        /// a family opened again gives the same document back.
        /// </summary>
        public bool Close(bool saveModified)
        {
            lock (openDocuments)
            {
                openDocuments.RemoveAll(x => !x.TryGetTarget(out Document document) || document == this);
            }
            return true;
        }

        /// <summary>
        /// Removes an element from the document. Stand-in: allowed outside a transaction (to build
        /// models); inside an open transaction the deletion is undone by a roll-back. Elements that
        /// depend on it are not deleted.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element element = GetElement(elementId);
            if (element is null)
            {
                throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            }
            elements.Remove(element.Id.IntegerValue);
            RecordIfModifiable(() => elements[element.Id.IntegerValue] = element);
            return new List<ElementId> { element.Id };
        }

        /// <summary>
        /// Stand-in only: copies an element under a new id, with its category, type, level, box,
        /// parameters and extensible-storage entities (entities unchanged, so their stored
        /// ElementId still names the original). Undone by a roll-back when a transaction is open.
        /// </summary>
        public Element CopyElement(ElementId elementId)
        {
            Element source = GetElement(elementId);
            if (source is null)
            {
                throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            }
            Element copy = source.CloneForCopy(NewId());
            Register(copy);
            RecordIfModifiable(() => elements.Remove(copy.Id.IntegerValue));
            return copy;
        }

        /// <summary>
        /// Stand-in only: creates a shared-parameter element with its definition and, when
        /// <paramref name="bind"/> is true, a binding in ParameterBindings: a TypeBinding when
        /// <paramref name="isTypeParameter"/> is true, otherwise an InstanceBinding.
        /// The parameters on elements are added separately with Element.AddParameter(guid, ...).
        /// </summary>
        public SharedParameterElement AddSharedParameter(Guid guid, string name, StorageType storageType, bool isTypeParameter, bool bind = true)
        {
            var sharedParameter = new SharedParameterElement(this, guid, name);
            if (bind)
            {
                Binding binding = isTypeParameter ? (Binding)new TypeBinding(new CategorySet()) : new InstanceBinding(new CategorySet());
                ParameterBindings.Insert(sharedParameter.GetDefinition(), binding);
            }
            return sharedParameter;
        }

        internal IEnumerable<Element> AllElements => elements.Values;

        internal Category GetCategory(BuiltInCategory builtInCategory)
        {
            if (!categories.TryGetValue((int)builtInCategory, out Category category))
            {
                category = new Category(builtInCategory);
                categories.Add((int)builtInCategory, category);
            }
            return category;
        }

        internal Transaction OpenTransaction { get; set; }

        internal List<SubTransaction> OpenSubTransactions { get; } = new List<SubTransaction>();

        /// <summary>The current selection (kept on the document, so every UIDocument over it shares it).</summary>
        internal List<ElementId> Selection { get; set; }

        internal int NewId()
        {
            return nextId++;
        }

        internal void Register(Element element)
        {
            elements.Add(element.Id.IntegerValue, element);
        }

        internal void Unregister(ElementId id)
        {
            elements.Remove(id.IntegerValue);
        }

        internal int UndoLogCount => undoLog.Count;

        /// <summary>Throws when no transaction is open, as Revit does for model changes.</summary>
        internal void EnsureModifiable()
        {
            if (!IsModifiable)
            {
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
            }
        }

        /// <summary>Records how to undo a model change; throws when no transaction is open.</summary>
        internal void RecordChange(Action undo)
        {
            EnsureModifiable();
            undoLog.Add(undo);
        }

        /// <summary>Records how to restore map[key] (its value or its absence); throws when no transaction is open.</summary>
        internal void RecordEntryChange<TKey, TValue>(IDictionary<TKey, TValue> map, TKey key)
        {
            bool had = map.TryGetValue(key, out TValue previous);
            RecordChange(() =>
            {
                if (had)
                {
                    map[key] = previous;
                }
                else
                {
                    map.Remove(key);
                }
            });
        }

        /// <summary>Records how to undo a stand-in construction change when a transaction is open.</summary>
        internal void RecordIfModifiable(Action undo)
        {
            if (IsModifiable)
            {
                undoLog.Add(undo);
            }
        }

        /// <summary>Undoes the changes recorded after <paramref name="mark"/>, newest first.</summary>
        internal void UndoTo(int mark)
        {
            for (int i = undoLog.Count - 1; i >= mark; i--)
            {
                undoLog[i]();
            }
            if (mark < undoLog.Count)
            {
                undoLog.RemoveRange(mark, undoLog.Count - mark);
            }
        }

        internal void ClearUndoLog()
        {
            undoLog.Clear();
        }

        internal static List<Document> LiveDocuments()
        {
            lock (openDocuments)
            {
                var result = new List<Document>();
                foreach (var reference in openDocuments)
                {
                    if (reference.TryGetTarget(out Document document))
                    {
                        result.Add(document);
                    }
                }
                return result;
            }
        }
    }
}
