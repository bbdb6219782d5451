// Stand-in for Revit's API (RevitAPI.dll): parameters, definitions, shared-parameter elements and
// parameter bindings. Members marked "stand-in only" do not exist in Revit.

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A parameter of an element: a shared parameter (by GUID), a built-in parameter or a plain
    /// named one. Set needs an open transaction and is undone by a roll-back. Dispose does nothing.
    /// </summary>
    public class Parameter : IDisposable
    {
        private object value;
        private string computedValueString;

        internal Parameter(Element element, InternalDefinition definition, StorageType storageType, Guid? guid, BuiltInParameter? builtInParameter, bool isReadOnly)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            Guid = guid;
            BuiltInParameter = builtInParameter;
            IsReadOnly = isReadOnly;
        }

        internal Definition Definition { get; }

        public StorageType StorageType { get; }

        internal bool IsReadOnly { get; }

        internal Element Element { get; }

        public bool HasValue { get; private set; }

        internal Guid? Guid { get; }

        internal BuiltInParameter? BuiltInParameter { get; }

        /// <summary>The text of a String parameter; null when unset or of another storage type.</summary>
        public string AsString()
        {
            return StorageType == StorageType.String && HasValue ? (string)value : null;
        }

        /// <summary>The value of an Integer parameter; 0 when unset or of another storage type.</summary>
        public int AsInteger()
        {
            return StorageType == StorageType.Integer && HasValue ? (int)value : 0;
        }

        /// <summary>The value of a Double parameter (internal units); 0 when unset or of another storage type.</summary>
        public double AsDouble()
        {
            return StorageType == StorageType.Double && HasValue ? (double)value : 0;
        }

        /// <summary>The id of an ElementId parameter; InvalidElementId when unset or of another storage type.</summary>
        public ElementId AsElementId()
        {
            return StorageType == StorageType.ElementId && HasValue ? (ElementId)value : ElementId.InvalidElementId;
        }

        /// <summary>The value as text: the element's name for an ElementId parameter.</summary>
        public string AsValueString()
        {
            if (computedValueString is not null)
            {
                return computedValueString;
            }
            if (!HasValue)
            {
                return null;
            }
            switch (StorageType)
            {
                case StorageType.String:
                    return (string)value;
                case StorageType.Integer:
                    return ((int)value).ToString(CultureInfo.CurrentCulture);
                case StorageType.Double:
                    return ((double)value).ToString(CultureInfo.CurrentCulture);
                case StorageType.ElementId:
                    return Element.Document.GetElement((ElementId)value)?.Name;
                default:
                    return null;
            }
        }

        public bool Set(string value)
        {
            return SetValue(StorageType.String, value);
        }

        public bool Set(double value)
        {
            return SetValue(StorageType.Double, value);
        }

        public void Dispose()
        {
        }

        private bool SetValue(StorageType storageType, object newValue)
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("The parameter is read-only.");
            }
            Element.Document.EnsureModifiable();
            if (storageType != StorageType)
            {
                return false;
            }
            object oldValue = value;
            bool oldHasValue = HasValue;
            Element.Document.RecordChange(() =>
            {
                value = oldValue;
                HasValue = oldHasValue;
            });
            value = newValue;
            HasValue = newValue is not null;
            return true;
        }

        internal void Initialize(object initialValue)
        {
            if (initialValue is null)
            {
                return;
            }
            switch (StorageType)
            {
                case StorageType.String:
                    value = Convert.ToString(initialValue, CultureInfo.InvariantCulture);
                    break;
                case StorageType.Integer:
                    value = initialValue is bool b ? (b ? 1 : 0) : Convert.ToInt32(initialValue, CultureInfo.InvariantCulture);
                    break;
                case StorageType.Double:
                    value = Convert.ToDouble(initialValue, CultureInfo.InvariantCulture);
                    break;
                case StorageType.ElementId:
                    value = initialValue as ElementId ?? throw new ArgumentException("An ElementId parameter takes an ElementId value.");
                    break;
                default:
                    throw new ArgumentException("A parameter without storage takes no value.");
            }
            HasValue = true;
        }

        internal Parameter CopyFor(Element element)
        {
            var copy = new Parameter(element, (InternalDefinition)Definition, StorageType, Guid, BuiltInParameter, IsReadOnly);
            copy.value = value;
            copy.HasValue = HasValue;
            return copy;
        }

        internal static Parameter Computed(Element element, BuiltInParameter parameterId, StorageType storageType, object value, string valueString)
        {
            var parameter = new Parameter(element, new InternalDefinition(parameterId.ToString()), storageType, null, parameterId, true);
            parameter.Initialize(value);
            parameter.computedValueString = valueString;
            return parameter;
        }
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4,
    }

    /// <summary>The built-in parameters the add-in names (values are the stand-in's own).</summary>
    public enum BuiltInParameter
    {
        CURVE_ELEM_LENGTH = -1001001,
        EDITED_BY = -1001002,
        ELEM_FAMILY_AND_TYPE_PARAM = -1001003,
        ELEM_FAMILY_PARAM = -1001004,
        ELEM_TYPE_PARAM = -1001005,
        FLOOR_ATTR_THICKNESS_PARAM = -1001006,
        FLOOR_PARAM_IS_STRUCTURAL = -1001007,
        HOST_AREA_COMPUTED = -1001008,
        HOST_VOLUME_COMPUTED = -1001009,
        INSTANCE_REFERENCE_LEVEL_PARAM = -1001010,
        IS_VISIBLE_PARAM = -1001011,
        LEVEL_PARAM = -1001012,
        NOT_OBSOLETE_ROOF_SCHEDULE_BASE_LEVEL_PARAM = -1001013,
        ROOF_BASE_LEVEL_PARAM = -1001014,
        ROOF_LOWEST_LEVEL_PARAM = -1001015,
        SCHEDULE_BASE_LEVEL_PARAM = -1001016,
        SCHEDULE_LEVEL_PARAM = -1001017,
        SYMBOL_ID_PARAM = -1001018,
        SYMBOL_NAME_PARAM = -1001019,
        WALL_BASE_CONSTRAINT = -1001020,
        WALL_HEIGHT_TYPE = -1001021,
    }

    /// <summary>A parameter definition: its name and spec. Dispose does nothing.</summary>
    public abstract class Definition : IDisposable
    {
        private readonly ForgeTypeId specTypeId;

        internal Definition(string name, ForgeTypeId specTypeId)
        {
            Name = name;
            this.specTypeId = specTypeId;
        }

        public string Name { get; }

        /// <summary>The spec given at creation; an empty ForgeTypeId when none was given.</summary>
        public ForgeTypeId GetSpecTypeId()
        {
            return specTypeId ?? new ForgeTypeId(string.Empty);
        }

        public void Dispose()
        {
        }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ForgeTypeId specTypeId = null)
            : base(name, specTypeId)
        {
        }
    }

    /// <summary>A shared parameter loaded in a document (created with Document.AddSharedParameter).</summary>
    public class SharedParameterElement : Element
    {
        private readonly InternalDefinition definition;

        internal SharedParameterElement(Document document, Guid guid, string name)
            : base(document, null, null, null, null, name)
        {
            Guid = guid;
            definition = new InternalDefinition(name);
        }

        internal Guid Guid { get; }

        /// <summary>Returns the shared parameter of that GUID in the document, or null.</summary>
        public static SharedParameterElement Lookup(Document document, Guid guid)
        {
            foreach (Element element in document.AllElements)
            {
                if (element is SharedParameterElement sharedParameter && sharedParameter.Guid == guid)
                {
                    return sharedParameter;
                }
            }
            return null;
        }

        /// <summary>The same definition object on every call (it is the key of ParameterBindings).</summary>
        public InternalDefinition GetDefinition()
        {
            return definition;
        }
    }

    /// <summary>The document's parameter bindings, keyed by definition.</summary>
    public class BindingMap
    {
        private readonly Dictionary<Definition, Binding> bindings = new Dictionary<Definition, Binding>();

        internal BindingMap()
        {
        }

        /// <summary>The binding of the definition, or null when it is not bound.</summary>
        public Binding this[Definition key]
        {
            get
            {
                if (key is null)
                {
                    return null;
                }
                return bindings.TryGetValue(key, out Binding binding) ? binding : null;
            }
        }

        internal void Insert(Definition key, Binding binding)
        {
            bindings[key] = binding;
        }
    }

    /// <summary>A parameter binding. Dispose does nothing.</summary>
    public abstract class Binding : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public abstract class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; }
    }

    public class InstanceBinding : ElementBinding
    {
        internal InstanceBinding(CategorySet categories)
            : base(categories)
        {
        }
    }

    public class TypeBinding : ElementBinding
    {
        internal TypeBinding(CategorySet categories)
            : base(categories)
        {
        }
    }

    /// <summary>A set of categories (the stand-in's bindings hold an empty one: "all categories").</summary>
    public class CategorySet
    {
        internal CategorySet()
        {
        }
    }
}
