// Stand-in for Revit's API (RevitAPI.dll): element ids, elements, types, families, levels,
// categories and MEP connectors. Members marked "stand-in only" do not exist in Revit and let tests
// build models.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>An element id with value equality; InvalidElementId is -1.</summary>
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInParameter parameterId)
        {
            IntegerValue = (int)parameterId;
        }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public bool Equals(ElementId other)
        {
            return other is not null && other.IntegerValue == IntegerValue;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ElementId);
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public int CompareTo(ElementId other)
        {
            return other is null ? 1 : IntegerValue.CompareTo(other.IntegerValue);
        }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }

        public static bool operator ==(ElementId left, ElementId right)
        {
            if (left is null)
            {
                return right is null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right)
        {
            return !(left == right);
        }
    }

    /// <summary>
    /// An element of a document. Disposing it does nothing: the element stays valid and
    /// Document.GetElement returns the same object again.
    /// </summary>
    public class Element : IDisposable
    {
        internal List<Parameter> parameters = new List<Parameter>();
        internal Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal XYZ boxMin;
        internal XYZ boxMax;
        private readonly string name;

        /// <summary>
        /// Creates an element (category null: none) and adds it to the document.
        /// <paramref name="box"/> is its axis-aligned geometry (null: no geometry).
        /// </summary>
        internal Element(Document document, BuiltInCategory? category, ElementType type = null, Level level = null, BoundingBoxXYZ box = null, string name = null)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Id = new ElementId(document.NewId());
            Category = category is null ? null : document.GetCategory(category.Value);
            TypeId = type?.Id ?? ElementId.InvalidElementId;
            LevelId = level?.Id ?? ElementId.InvalidElementId;
            this.name = name;
            if (box is not null)
            {
                boxMin = box.Min;
                boxMax = box.Max;
            }
            document.Register(this);
            document.RecordIfModifiable(() => document.Unregister(Id));
        }

        public ElementId Id { get; private set; }

        /// <summary>The element's name; an instance without its own name takes its type's name.</summary>
        public virtual string Name
        {
            get
            {
                if (name is not null)
                {
                    return name;
                }
                return Document.GetElement(TypeId)?.Name ?? string.Empty;
            }
        }

        public Category Category { get; }

        public Document Document { get; }

        public ElementId LevelId { get; }

        internal ElementId TypeId { get; }

        public ElementId GetTypeId()
        {
            return TypeId;
        }

        /// <summary>Returns the shared parameter with this GUID, or null.</summary>
        public Parameter get_Parameter(Guid guid)
        {
            return parameters.FirstOrDefault(x => x.Guid == guid);
        }

        /// <summary>
        /// Returns the built-in parameter, or null. Added parameters come first; otherwise an element
        /// with a type has read-only SYMBOL_ID_PARAM, ELEM_TYPE_PARAM, ELEM_FAMILY_PARAM and
        /// ELEM_FAMILY_AND_TYPE_PARAM ("Family: Type"), and an element type has SYMBOL_NAME_PARAM.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            Parameter parameter = parameters.FirstOrDefault(x => x.BuiltInParameter == parameterId);
            if (parameter is not null)
            {
                return parameter;
            }
            return GetComputedParameter(parameterId);
        }

        /// <summary>Returns the first parameter with this name, or null.</summary>
        public Parameter LookupParameter(string name)
        {
            return parameters.FirstOrDefault(x => x.Definition.Name == name);
        }

        /// <summary>Returns a copy of the element's box, or null when it has no geometry.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (boxMin is null)
            {
                return null;
            }
            return new BoundingBoxXYZ { Min = boxMin, Max = boxMax };
        }

        /// <summary>Returns the element's box as one Solid, or null when it has no geometry.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (boxMin is null)
            {
                return null;
            }
            return new GeometryElement(new List<GeometryObject> { Solid.FromBox(boxMin, boxMax) });
        }

        /// <summary>The stand-in's elements have no materials: an empty list.</summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            return new List<ElementId>();
        }

        /// <summary>0: the stand-in's elements have no materials.</summary>
        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial)
        {
            return 0;
        }

        /// <summary>0: the stand-in's elements have no materials.</summary>
        public double GetMaterialVolume(ElementId materialId)
        {
            return 0;
        }

        /// <summary>
        /// Returns the ids of the elements that depend on this one (their level, host or type is this
        /// element) and pass the filter (null: all), in ascending id order.
        /// </summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            return Document.AllElements
                .Where(x => x != this)
                .Where(x => x.LevelId == Id || x.TypeId == Id || (x is FamilyInstance fi && fi.Host == this))
                .Where(x => filter is null || filter.Passes(x))
                .Select(x => x.Id)
                .ToList();
        }

        /// <summary>
        /// Returns a copy of the entity of that schema; an invalid entity (IsValid() false) when the
        /// element holds none.
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            if (schema is null)
            {
                throw new ArgumentNullException(nameof(schema));
            }
            return entities.TryGetValue(schema.GUID, out Entity entity) ? entity.Copy() : new Entity();
        }

        /// <summary>Stores a copy of the entity; needs an open transaction.</summary>
        public void SetEntity(Entity entity)
        {
            if (entity is null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            if (!entity.IsValid())
            {
                throw new ArgumentException("The entity is not valid.", nameof(entity));
            }
            Guid guid = entity.Schema.GUID;
            Document.RecordEntryChange(entities, guid);
            entities[guid] = entity.Copy();
        }

        /// <summary>Removes the entity of that schema; needs an open transaction. True when one was removed.</summary>
        public bool DeleteEntity(Schema schema)
        {
            if (schema is null)
            {
                throw new ArgumentNullException(nameof(schema));
            }
            Guid guid = schema.GUID;
            Document.EnsureModifiable();
            if (!entities.ContainsKey(guid))
            {
                return false;
            }
            Document.RecordEntryChange(entities, guid);
            entities.Remove(guid);
            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Stand-in only: adds a shared parameter (found by get_Parameter(guid)) with an optional
        /// initial value (string, int, double or ElementId; null leaves it unset).
        /// </summary>
        public Parameter AddParameter(Guid guid, string name, StorageType storageType, object value = null)
        {
            return AddParameter(new Parameter(this, new InternalDefinition(name), storageType, guid, null, false), value);
        }

        /// <summary>Stand-in only: adds a built-in parameter with an optional initial value.</summary>
        public Parameter AddParameter(BuiltInParameter parameterId, StorageType storageType, object value = null)
        {
            return AddParameter(new Parameter(this, new InternalDefinition(parameterId.ToString()), storageType, null, parameterId, false), value);
        }

        private Parameter AddParameter(Parameter parameter, object value)
        {
            parameter.Initialize(value);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>The parameter identified by a ParameterValueProvider id, falling back to the type's.</summary>
        internal Parameter GetParameterForFilter(ElementId parameterId)
        {
            Parameter parameter = GetOwnParameter(parameterId);
            if (parameter is null && !(this is ElementType))
            {
                parameter = Document.GetElement(TypeId)?.GetOwnParameter(parameterId);
            }
            return parameter;
        }

        private Parameter GetOwnParameter(ElementId parameterId)
        {
            if (parameterId.IntegerValue < 0)
            {
                return get_Parameter((BuiltInParameter)parameterId.IntegerValue);
            }
            if (Document.GetElement(parameterId) is SharedParameterElement sharedParameter)
            {
                return get_Parameter(sharedParameter.Guid);
            }
            return null;
        }

        internal BoundingBoxXYZ Box => boxMin is null ? null : new BoundingBoxXYZ { Min = boxMin, Max = boxMax };

        internal Element CloneForCopy(int newId)
        {
            var copy = (Element)MemberwiseClone();
            copy.Id = new ElementId(newId);
            copy.entities = entities.ToDictionary(x => x.Key, x => x.Value.Copy());
            copy.parameters = parameters.Select(x => x.CopyFor(copy)).ToList();
            copy.OnCopied(this);
            return copy;
        }

        internal virtual void OnCopied(Element source)
        {
        }

        private Parameter GetComputedParameter(BuiltInParameter parameterId)
        {
            if (this is ElementType)
            {
                if (parameterId == BuiltInParameter.SYMBOL_NAME_PARAM)
                {
                    return Parameter.Computed(this, parameterId, StorageType.String, Name, Name);
                }
                return null;
            }
            if (!(Document.GetElement(TypeId) is ElementType type))
            {
                return null;
            }
            switch (parameterId)
            {
                case BuiltInParameter.SYMBOL_ID_PARAM:
                    return Parameter.Computed(this, parameterId, StorageType.ElementId, type.Id, type.Name);
                case BuiltInParameter.ELEM_TYPE_PARAM:
                    return Parameter.Computed(this, parameterId, StorageType.ElementId, type.Id, type.Name);
                case BuiltInParameter.ELEM_FAMILY_PARAM:
                    return Parameter.Computed(this, parameterId, StorageType.ElementId, (type as FamilySymbol)?.Family?.Id ?? type.Id, type.FamilyName);
                case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM:
                    return Parameter.Computed(this, parameterId, StorageType.ElementId, type.Id, type.FamilyName + ": " + type.Name);
                default:
                    return null;
            }
        }
    }

    /// <summary>An element type (a system type such as a wall type, or a FamilySymbol).</summary>
    public class ElementType : Element
    {
        private readonly string familyName;

        /// <summary>Stand-in only: creates a type of that category, family name and name.</summary>
        public ElementType(Document document, BuiltInCategory category, string familyName, string name)
            : base(document, category, null, null, null, name)
        {
            this.familyName = familyName;
        }

        public virtual string FamilyName => familyName;

        /// <summary>The types of the same class, category and family, this one included, in id order.</summary>
        public ICollection<ElementId> GetSimilarTypes()
        {
            return Document.AllElements
                .OfType<ElementType>()
                .Where(x => x.GetType() == GetType())
                .Where(x => x.Category?.Id == Category?.Id)
                .Where(x => x.FamilyName == FamilyName)
                .Select(x => x.Id)
                .ToList();
        }
    }

    /// <summary>A type of a loadable family.</summary>
    public class FamilySymbol : ElementType
    {
        /// <summary>Stand-in only: creates a type of the family.</summary>
        public FamilySymbol(Document document, Family family, BuiltInCategory category, string name)
            : base(document, category, family?.Name, name)
        {
            Family = family ?? throw new ArgumentNullException(nameof(family));
        }

        public Family Family { get; }

        public override string FamilyName => Family.Name;
    }

    /// <summary>An instance of a family type, optionally hosted.</summary>
    public class FamilyInstance : Element
    {
        /// <summary>Stand-in only: creates an instance with a category, type, level, box and host.</summary>
        public FamilyInstance(Document document, BuiltInCategory category, ElementType type, Level level, BoundingBoxXYZ box, Element host = null)
            : base(document, category, type, level, box)
        {
            Host = host;
        }

        public Element Host { get; }

        /// <summary>Always null: the stand-in's family instances have no connectors.</summary>
        public MEPModel MEPModel => null;
    }

    /// <summary>A pipe, duct, cable tray or conduit: always has a connector manager.</summary>
    public class MEPCurve : Element
    {
        /// <summary>Stand-in only: creates an MEP curve with a category, type, level and box.</summary>
        public MEPCurve(Document document, BuiltInCategory category, ElementType type, Level level, BoundingBoxXYZ box)
            : base(document, category, type, level, box)
        {
            ConnectorManager = new ConnectorManager(this);
        }

        public ConnectorManager ConnectorManager { get; private set; }

        /// <summary>Stand-in only: adds a connector.</summary>
        public Connector AddConnector()
        {
            return ConnectorManager.Add();
        }

        internal override void OnCopied(Element source)
        {
            ConnectorManager = new ConnectorManager(this);
        }
    }

    /// <summary>A loadable family; its family document is made on first EditFamily.</summary>
    public class Family : Element
    {
        private Document familyDocument;

        /// <summary>Stand-in only: creates a family with that name.</summary>
        public Family(Document document, string name)
            : base(document, null, null, null, null, name)
        {
        }

        /// <summary>Stand-in only: the family document that EditFamily returns (made on first use).</summary>
        public Document FamilyDocument
        {
            get
            {
                if (familyDocument is null)
                {
                    familyDocument = new Document(true, Document.Application);
                }
                return familyDocument;
            }
        }
    }

    public class Level : Element
    {
        /// <summary>Stand-in only: creates a level with a name and an elevation in feet.</summary>
        public Level(Document document, string name, double elevation)
            : base(document, BuiltInCategory.OST_Levels, null, null, null, name)
        {
            Elevation = elevation;
        }

        public double Elevation { get; }
    }

    /// <summary>The project information element of a project document.</summary>
    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document)
            : base(document, BuiltInCategory.OST_ProjectInformation, null, null, null, "Project Information")
        {
        }
    }

    public class FillPatternElement : Element
    {
        private readonly FillPattern fillPattern;

        /// <summary>Stand-in only: creates a fill pattern element (documents already hold a solid one).</summary>
        internal FillPatternElement(Document document, string name, bool isSolidFill)
            : base(document, null, null, null, null, name)
        {
            fillPattern = new FillPattern(isSolidFill);
        }

        public FillPattern GetFillPattern()
        {
            return fillPattern;
        }
    }

    public class FillPattern
    {
        internal FillPattern(bool isSolidFill)
        {
            IsSolidFill = isSolidFill;
        }

        public bool IsSolidFill { get; }
    }

    /// <summary>A category; its Id is the BuiltInCategory value.</summary>
    public class Category
    {
        /// <summary>
        /// A category with the usual kind: Model with subcategories for most;
        /// Model without subcategories for roof soffits, fascias and gutters; Annotation for levels,
        /// lines, cameras, viewers, path of travel and views; Internal for project information.
        /// </summary>
        internal Category(BuiltInCategory builtInCategory)
        {
            Id = new ElementId((int)builtInCategory);
            CategoryType = DefaultCategoryType(builtInCategory);
            CanAddSubcategory = DefaultCanAddSubcategory(builtInCategory);
        }

        public ElementId Id { get; }

        public CategoryType CategoryType { get; }

        public bool CanAddSubcategory { get; }

        private static CategoryType DefaultCategoryType(BuiltInCategory category)
        {
            switch (category)
            {
                case BuiltInCategory.OST_Levels:
                case BuiltInCategory.OST_Lines:
                case BuiltInCategory.OST_SketchLines:
                case BuiltInCategory.OST_Cameras:
                case BuiltInCategory.OST_Viewers:
                case BuiltInCategory.OST_PathOfTravelLines:
                case BuiltInCategory.OST_Views:
                    return CategoryType.Annotation;
                case BuiltInCategory.OST_ProjectInformation:
                    return CategoryType.Internal;
                default:
                    return CategoryType.Model;
            }
        }

        private static bool DefaultCanAddSubcategory(BuiltInCategory category)
        {
            switch (category)
            {
                case BuiltInCategory.OST_RoofSoffit:
                case BuiltInCategory.OST_Fascia:
                case BuiltInCategory.OST_Gutter:
                    return false;
                default:
                    return DefaultCategoryType(category) == CategoryType.Model;
            }
        }
    }

    public enum CategoryType
    {
        Model = 1,
        Annotation = 2,
        Internal = 3,
    }

    /// <summary>
    /// The categories the add-in names, with Revit's values, plus a few (arbitrary values) that tests
    /// need to build models.
    /// </summary>
    public enum BuiltInCategory
    {
        OST_HVAC_Zones = -2008107,
        OST_CurtainWallPanels = -2000170,
        OST_CurtainWallMullions = -2000171,
        OST_Furniture = -2000080,
        OST_LightingFixtures = -2001120,
        OST_Lines = -2000051,
        OST_Cameras = -2000500,
        OST_Viewers = -2000278,
        OST_SketchLines = -2000045,
        OST_RoofSoffit = -2001393,
        OST_Fascia = -2001390,
        OST_Gutter = -2001391,
        OST_Floors = -2000032,
        OST_Levels = -2000240,
        OST_PathOfTravelLines = -2000833,

        // Stand-in only values (not Revit's numbers): categories for test models.
        OST_Walls = -2900001,
        OST_StructuralColumns = -2900003,
        OST_PipeCurves = -2900010,
        OST_ProjectInformation = -2900015,
        OST_Views = -2900017,
    }

    /// <summary>The set of elements passed to IExternalCommand.Execute.</summary>
    public class ElementSet
    {
    }

    /// <summary>Never made by the stand-in (see FamilyInstance.MEPModel).</summary>
    public class MEPModel
    {
        public ConnectorManager ConnectorManager => null;
    }

    public class ConnectorManager
    {
        private readonly ConnectorSet connectors = new ConnectorSet();
        private readonly Element owner;

        internal ConnectorManager(Element owner)
        {
            this.owner = owner;
        }

        public ConnectorSet Connectors => connectors;

        internal Connector Add()
        {
            var connector = new Connector(owner);
            connectors.Insert(connector);
            return connector;
        }
    }

    /// <summary>A set of connectors; enumerates Connector objects.</summary>
    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors = new List<Connector>();

        internal void Insert(Connector connector)
        {
            if (!connectors.Contains(connector))
            {
                connectors.Add(connector);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return connectors.ToList().GetEnumerator();
        }
    }

    public interface IConnector
    {
    }

    /// <summary>
    /// A connector of an MEP element. AllRefs lists the connectors it is joined to (see ConnectTo);
    /// each has an Owner.
    /// </summary>
    public class Connector : IConnector
    {
        private readonly ConnectorSet allRefs = new ConnectorSet();

        internal Connector(Element owner)
        {
            Owner = owner;
        }

        public Element Owner { get; }

        public ConnectorSet AllRefs => allRefs;

        /// <summary>Joins this connector to another one (both list each other in AllRefs).</summary>
        public void ConnectTo(Connector connector)
        {
            if (connector is null)
            {
                throw new ArgumentNullException(nameof(connector));
            }
            allRefs.Insert(connector);
            connector.allRefs.Insert(this);
        }
    }
}
