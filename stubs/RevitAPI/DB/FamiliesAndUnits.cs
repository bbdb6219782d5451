// Stand-in for Revit's API (RevitAPI.dll): the family manager of a family document, family types
// and parameters, units and unit conversion. Members marked "stand-in only" do not exist in Revit.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    /// <summary>The types and parameters of a family document.</summary>
    public class FamilyManager
    {
        private readonly List<FamilyType> types = new List<FamilyType>();
        private readonly List<FamilyParameter> parameters = new List<FamilyParameter>();

        internal FamilyManager()
        {
        }

        public FamilyTypeSet Types => new FamilyTypeSet(types);

        /// <summary>The type made last by NewType.</summary>
        public FamilyType CurrentType { get; private set; }

        public IList<FamilyParameter> GetParameters()
        {
            return parameters.ToList();
        }

        /// <summary>Adds a type with that name and makes it the current type.</summary>
        public FamilyType NewType(string typeName)
        {
            var type = new FamilyType(typeName);
            types.Add(type);
            CurrentType = type;
            return type;
        }

        /// <summary>
        /// Stand-in only: adds a family parameter with a storage type, a spec (e.g.
        /// <c>new ForgeTypeId("autodesk.spec:number-2.0.0")</c>) and the unit its values convert to.
        /// </summary>
        public FamilyParameter AddParameter(string name, StorageType storageType, ForgeTypeId specTypeId = null, ForgeTypeId unitTypeId = null)
        {
            var parameter = new FamilyParameter(new InternalDefinition(name, specTypeId), storageType, unitTypeId);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Sets the value of the parameter for the current type.</summary>
        public void Set(FamilyParameter familyParameter, double value)
        {
            (CurrentType ?? throw new InvalidOperationException("The family has no current type.")).SetValue(familyParameter, value);
        }

        /// <summary>Sets the text of the parameter for the current type.</summary>
        public void Set(FamilyParameter familyParameter, string value)
        {
            (CurrentType ?? throw new InvalidOperationException("The family has no current type.")).SetValue(familyParameter, value);
        }
    }

    /// <summary>The types of a family; enumerates FamilyType objects.</summary>
    public class FamilyTypeSet : IEnumerable
    {
        private readonly List<FamilyType> types;

        internal FamilyTypeSet(List<FamilyType> types)
        {
            this.types = types.ToList();
        }

        public int Size => types.Count;

        public IEnumerator GetEnumerator()
        {
            return types.GetEnumerator();
        }
    }

    /// <summary>A type of a family document with its parameter values.</summary>
    public class FamilyType
    {
        private readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool HasValue(FamilyParameter familyParameter)
        {
            return values.ContainsKey(familyParameter);
        }

        /// <summary>Null when unset or not an Integer parameter.</summary>
        public int? AsInteger(FamilyParameter familyParameter)
        {
            return familyParameter.StorageType == StorageType.Integer && values.TryGetValue(familyParameter, out object value) ? (int?)(int)value : null;
        }

        /// <summary>Null when unset or not a Double parameter.</summary>
        public double? AsDouble(FamilyParameter familyParameter)
        {
            return familyParameter.StorageType == StorageType.Double && values.TryGetValue(familyParameter, out object value) ? (double?)(double)value : null;
        }

        /// <summary>Null when unset or not a String parameter.</summary>
        public string AsString(FamilyParameter familyParameter)
        {
            return familyParameter.StorageType == StorageType.String && values.TryGetValue(familyParameter, out object value) ? (string)value : null;
        }

        /// <summary>InvalidElementId ("by category") when unset or not an ElementId parameter.</summary>
        public ElementId AsElementId(FamilyParameter familyParameter)
        {
            return familyParameter.StorageType == StorageType.ElementId && values.TryGetValue(familyParameter, out object value) ? (ElementId)value : ElementId.InvalidElementId;
        }

        internal void SetValue(FamilyParameter familyParameter, object value)
        {
            values[familyParameter ?? throw new ArgumentNullException(nameof(familyParameter))] = value;
        }
    }

    public class FamilyParameter
    {
        private readonly ForgeTypeId unitTypeId;

        internal FamilyParameter(InternalDefinition definition, StorageType storageType, ForgeTypeId unitTypeId)
        {
            Definition = definition;
            StorageType = storageType;
            this.unitTypeId = unitTypeId;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        /// <summary>The unit given at creation; General when none was given.</summary>
        public ForgeTypeId GetUnitTypeId()
        {
            return unitTypeId ?? UnitTypeId.General;
        }
    }

    /// <summary>An identifier of a spec or unit, e.g. "autodesk.unit.unit:meters-1.0.1"; value equality.</summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        internal string TypeId { get; }

        public bool Equals(ForgeTypeId other)
        {
            return other is not null && other.TypeId == TypeId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ForgeTypeId);
        }

        public override int GetHashCode()
        {
            return TypeId.GetHashCode();
        }

        public override string ToString()
        {
            return TypeId;
        }

        /// <summary>The name part of the id: "autodesk.unit.unit:squareMeters-1.0.1" gives "squareMeters".</summary>
        internal string ShortName
        {
            get
            {
                string name = TypeId;
                int colon = name.LastIndexOf(':');
                if (colon >= 0)
                {
                    name = name.Substring(colon + 1);
                }
                int dash = name.IndexOf('-');
                if (dash >= 0)
                {
                    name = name.Substring(0, dash);
                }
                return name;
            }
        }
    }

    public static class UnitTypeId
    {
        internal static ForgeTypeId General => new ForgeTypeId("autodesk.unit.unit:general-1.0.1");

        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");

        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");

        public static ForgeTypeId SquareMeters => new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");

        public static ForgeTypeId CubicMeters => new ForgeTypeId("autodesk.unit.unit:cubicMeters-1.0.1");
    }

    public static class UnitUtils
    {
        private static readonly Dictionary<string, double> factorsFromInternal = new Dictionary<string, double>
        {
            ["general"] = 1.0,
            ["feet"] = 1.0,
            ["squareFeet"] = 1.0,
            ["cubicFeet"] = 1.0,
            ["meters"] = 0.3048,
            ["centimeters"] = 30.48,
            ["millimeters"] = 304.8,
            ["squareMeters"] = 0.09290304,
            ["cubicMeters"] = 0.028316846592,
        };

        /// <summary>
        /// Converts from Revit's internal units (ft, ft², ft³) to the unit. Known units: general,
        /// feet, squareFeet, cubicFeet, meters, centimeters, millimeters, squareMeters, cubicMeters.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            if (unitTypeId is null)
            {
                throw new ArgumentNullException(nameof(unitTypeId));
            }
            if (!factorsFromInternal.TryGetValue(unitTypeId.ShortName, out double factor))
            {
                throw new ArgumentException("Unknown unit: " + unitTypeId.TypeId, nameof(unitTypeId));
            }
            return value * factor;
        }

        /// <summary>
        /// Stand-in rule: a spec of the "autodesk.spec" namespaces has units, except the plain data
        /// specs of text, integer and yes/no ("autodesk.spec:spec.string-2.0.0" and the like); an
        /// empty id is no spec.
        /// </summary>
        public static bool IsMeasurableSpec(ForgeTypeId specTypeId)
        {
            string id = (specTypeId ?? throw new ArgumentNullException(nameof(specTypeId))).TypeId;
            return id.StartsWith("autodesk.spec", StringComparison.Ordinal) && !id.StartsWith("autodesk.spec:spec.", StringComparison.Ordinal);
        }

        /// <summary>
        /// The spec's name in capitals: "autodesk.spec:number-2.0.0" gives "NUMBER". Throws for a
        /// spec that is not measurable.
        /// </summary>
        public static string GetTypeCatalogStringForSpec(ForgeTypeId specTypeId)
        {
            if (!IsMeasurableSpec(specTypeId))
            {
                throw new ArgumentException("The spec is not measurable.", nameof(specTypeId));
            }
            return ToCatalogString(specTypeId);
        }

        /// <summary>The unit's name in capitals with underscores: squareMeters gives "SQUARE_METERS".</summary>
        public static string GetTypeCatalogStringForUnit(ForgeTypeId unitTypeId)
        {
            return ToCatalogString(unitTypeId);
        }

        private static string ToCatalogString(ForgeTypeId typeId)
        {
            if (typeId is null)
            {
                throw new ArgumentNullException(nameof(typeId));
            }
            var text = new StringBuilder();
            foreach (char c in typeId.ShortName)
            {
                if (char.IsUpper(c) && text.Length > 0)
                {
                    text.Append('_');
                }
                text.Append(char.ToUpperInvariant(c));
            }
            return text.ToString();
        }
    }

    /// <summary>The display units of a document, per spec.</summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> formatOptions = new Dictionary<ForgeTypeId, FormatOptions>();

        internal Units()
        {
        }

        /// <summary>The options set for the spec; General when none were set. Throws for a spec that is not measurable.</summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            if (!UnitUtils.IsMeasurableSpec(specTypeId))
            {
                throw new ArgumentException("The spec is not measurable.", nameof(specTypeId));
            }
            if (formatOptions.TryGetValue(specTypeId, out FormatOptions options))
            {
                return options;
            }
            return new FormatOptions(UnitTypeId.General);
        }

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options)
        {
            formatOptions[specTypeId ?? throw new ArgumentNullException(nameof(specTypeId))] = options ?? throw new ArgumentNullException(nameof(options));
        }
    }

    public class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            this.unitTypeId = unitTypeId ?? throw new ArgumentNullException(nameof(unitTypeId));
        }

        public ForgeTypeId GetUnitTypeId()
        {
            return unitTypeId;
        }
    }
}
