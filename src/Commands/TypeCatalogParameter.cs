/*
 * Builds one column of a Revit type catalog from one family parameter and one family type. The
 * constructor stores the parameter name, derives a Name##spec##unit header from the document's
 * display units, then reads the type's value in a way chosen by the parameter's storage type.
 * Equality and hashing use only Name, so instances for the same parameter compare equal whatever
 * their values. The safe value quotes text that contains a comma so it stays in one cell of the
 * comma-separated catalog.
 */
using Autodesk.Revit.DB;

namespace ReversibleBIMModule.Commands
{
    public class TypeCatalogParameter
    {
        #region Constructors
        public TypeCatalogParameter(Units documentUnits, FamilyType familyType, FamilyParameter familyParameter, Document familyDocument)
        {
            Name = familyParameter.Definition.Name;
            // Name must already be set here, because every header branch concatenates it.
            CreateTypeCatalogName(documentUnits, familyParameter);
            SetTypeCatalogDefaultParameterValue(familyDocument, familyType, familyParameter);
        }
        #endregion

        #region Properties
        public string Name { get; set; }

        public string TypeCatalogColumnName { get; set; }

        public string TypeCatalogParameterValue { get; set; } = string.Empty;

        public string TypeCatalogParameterSafeValue
        {
            get
            {
                // For example, a value of 1,5 is returned as "1,5" with the quotes included, so
                // the comma does not start a new column.
                if (TypeCatalogParameterValue.Contains(","))
                {
                    return "\"" + TypeCatalogParameterValue + "\"";
                }
                else
                {
                    return TypeCatalogParameterValue;
                }
            }
        }
        #endregion

        #region Methods
        void CreateTypeCatalogName(Units documentUnits, FamilyParameter familyParameter)
        {
            // Text, integer and yes/no parameters have no unit, so, like plain numbers, they get the
            // OTHER marker.
            if (!UnitUtils.IsMeasurableSpec(familyParameter.Definition.GetSpecTypeId()))
            {
                // A parameter named Material gives the header Material##OTHER##, with nothing
                // after the final marker.
                TypeCatalogColumnName = Name + "##OTHER##";
                return;
            }
            // create a typecatalog compatible column header using the parameter's spec and the document's display unit
            var unitFormat = documentUnits.GetFormatOptions(familyParameter.Definition.GetSpecTypeId());
            var parameterTypeCat = UnitUtils.GetTypeCatalogStringForSpec(familyParameter.Definition.GetSpecTypeId());
            var unitTypeCat = UnitUtils.GetTypeCatalogStringForUnit(unitFormat.GetUnitTypeId());
            // A unitless number shown in general format would otherwise give
            // Name##NUMBER##GENERAL, so it falls back to the OTHER header instead.
            if (parameterTypeCat == "NUMBER" && unitTypeCat == "GENERAL")
            {
                TypeCatalogColumnName = Name + "##OTHER##";
                return;
            }
            // If the spec string were LENGTH and the unit string FEET, a parameter named Width
            // would give Width##LENGTH##FEET.
            TypeCatalogColumnName = Name + "##" + parameterTypeCat + "##" + unitTypeCat;
        }

        void SetTypeCatalogDefaultParameterValue(Document familyDocument, FamilyType familyType, FamilyParameter familyParameter)
        {
            switch (familyParameter.StorageType)
            {
                // The value keeps its empty-string initializer.
                case StorageType.None:
                    break;
                case StorageType.Integer:
                    int? integerValue = familyType.AsInteger(familyParameter);
                    if (integerValue.HasValue)
                    {
                        TypeCatalogParameterValue = integerValue.Value.ToString();
                    }
                    else
                    {
                        // A type without a value gets 0 rather than an empty cell.
                        TypeCatalogParameterValue = "0";
                    }
                    break;
                case StorageType.Double:
                    double? doubleValue = familyType.AsDouble(familyParameter);
                    if (doubleValue.HasValue)
                    {
                        // The value is converted to the parameter's own unit, and ToString uses
                        // the current culture, so a comma decimal separator is possible; the safe
                        // value then quotes it.
                        TypeCatalogParameterValue = UnitUtils.ConvertFromInternalUnits(doubleValue.Value, familyParameter.GetUnitTypeId()).ToString();
                    }
                    else
                    {
                        TypeCatalogParameterValue = "0";
                    }
                    break;
                case StorageType.String:
                    // A type without a value gets an empty cell.
                    TypeCatalogParameterValue = familyType.AsString(familyParameter) ?? string.Empty;
                    break;
                case StorageType.ElementId:
                    // This default stays when the id is invalid or no element is found for it.
                    TypeCatalogParameterValue = "<By Category>";
                    ElementId elementId = familyType.AsElementId(familyParameter);
                    if (elementId != ElementId.InvalidElementId)
                    {
                        using (var element = familyDocument.GetElement(elementId))
                        {
                            if (element != null)
                            {
                                if (element.Name != null)
                                {
                                    TypeCatalogParameterValue = element.Name;
                                }
                                else
                                {
                                    // If the element has no Name, the symbol name parameter is
                                    // read instead.
                                    TypeCatalogParameterValue = element.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsString();
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Overridden methods
        public override bool Equals(object obj)
        {
            // pre-check objects for null, reference identity and basic type matching
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a subclass never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // cast to the type we are comparing with and compare names
            var p = (TypeCatalogParameter)obj;

            return Name == p.Name;
        }

        public override int GetHashCode()
        {
            // The hash uses Name only, which keeps it consistent with Equals.
            return Name.GetHashCode();
        }
        #endregion
    }
}
