/*
 * Holds the inputs of four transformation-capacity rules (R1, R2, R6 and R13 in the property
 * names) for a data-bound view and keeps one result array per rule up to date. Every input setter
 * returns early when the value is unchanged. Otherwise it stores the value, raises its own change
 * notification, and recomputes that rule's results through TransformationCapacityRulesHelper.
 * Assigning those results then raises a second notification. An input of one rule never recomputes
 * another rule's results.
 */
using RbmCommon;
using RbmCommon.UI;
using ReversibleBIMModule.TC;

namespace ReversibleBIMModule.UI.ViewModels.TransformationCapacity
{
    public class DimensionTabViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as four zeros so the view has values to show before any R1 input is set; the
        /// array returned by the helper replaces it as a whole.
        /// </summary>
        private double[] resultsR1 = new double[4];

        public string TypeOfStructureR1

        {
            get { return typeOfStructureR1; }
            set
            {
                // Skipping equal values avoids a redundant notification and recalculation; the
                // string starts as null, so the first non-null assignment always recomputes.
                if (typeOfStructureR1 == value)
                    return;
                typeOfStructureR1 = value;
                OnPropertyChanged("TypeOfStructureR1");
                // The helper receives both R1 inputs, so a change to either one produces a new
                // array built from the current pair.
                ResultsR1 = TransformationCapacityRulesHelper.Results_Rule1(typeOfStructureR1, StructuralSpanMillimetersR1);
            }
        }

        private string typeOfStructureR1;


        public double StructuralSpanMillimetersR1
        {
            get { return structuralSpanMillimetersR1; }
            set
            {
                // Exact double comparison: the field starts at 0, so setting 0 first does nothing
                // and ResultsR1 keeps its initial zeros, while setting 1500 twice recomputes only
                // once.
                if (structuralSpanMillimetersR1 == value)
                    return;
                structuralSpanMillimetersR1 = value;
                OnPropertyChanged("StructuralSpanMillimetersR1");
                ResultsR1 = TransformationCapacityRulesHelper.Results_Rule1(typeOfStructureR1, StructuralSpanMillimetersR1);
            }
        }

        private double structuralSpanMillimetersR1;

        public double[] ResultsR1
        {
            get { return resultsR1; }
            set
            {
                // There is no equality check here, so each assignment, including the one from
                // every input setter, notifies the view even when the numbers are the same.
                resultsR1 = value;OnPropertyChanged("ResultsR1");
            }
        }


        public string BuildingTypologyR2
        {
            get { return buildingTypologyR2; }
            set
            {
                if (buildingTypologyR2 == value)
                    return;
                buildingTypologyR2 = value;
                OnPropertyChanged("BuildingTypologyR2");
                // Rule 2 depends on three inputs, and each of their setters passes the current
                // typology, building depth and atrium depth together.
                ResultsR2 = TransformationCapacityRulesHelper.Results_Rule2(buildingTypologyR2, BuildingDepthR2, AtriumDepthR2);
            }
        }

        private string buildingTypologyR2;

        public double BuildingDepthR2
        {
            get { return buildingDepthR2; }
            set
            {
                if (buildingDepthR2 == value)
                    return;
                buildingDepthR2 = value;
                OnPropertyChanged("BuildingDepthR2");
                ResultsR2 = TransformationCapacityRulesHelper.Results_Rule2(buildingTypologyR2, BuildingDepthR2, AtriumDepthR2);
            }
        }

        private double buildingDepthR2;

        public double AtriumDepthR2
        {
            get { return atriumDepthR2; }
            set {
                if (atriumDepthR2 == value)
                    return;
                atriumDepthR2 = value;
                OnPropertyChanged("AtriumDepthR2");
                ResultsR2 = TransformationCapacityRulesHelper.Results_Rule2(buildingTypologyR2, BuildingDepthR2, AtriumDepthR2);
            }
        }

        private double atriumDepthR2;
        public double[] ResultsR2
        {
            get { return resultsR2; }
            set { resultsR2 = value; OnPropertyChanged("ResultsR2"); }
        }

        private double[] resultsR2 = new double[4];

        public string RutesInsSeparateFireComparmentR6
        {
            get { return rutesInsSeparateFireComparmentR6; }
            set
            {
                if (rutesInsSeparateFireComparmentR6 == value)
                    return;
                rutesInsSeparateFireComparmentR6 = value;
                OnPropertyChanged("RutesInsSeparateFireComparmentR6");
                // The string becomes a bool by exact, case-sensitive comparison with "yes", so
                // "yes" gives true while "Yes", "no" or the initial null all give false.
                ResultsR6 = TransformationCapacityRulesHelper.Results_Rule6(rutesInsSeparateFireComparmentR6 == "yes", DistanceToCommunicationCoreR6);
            }
        }


        private string rutesInsSeparateFireComparmentR6;

        public double DistanceToCommunicationCoreR6
        {
            get { return distanceToCommunicationCoreR6; }
            set
            {
                if (distanceToCommunicationCoreR6 == value)
                    return;
                distanceToCommunicationCoreR6 = value;
                OnPropertyChanged("DistanceToCommunicationCoreR6");
                ResultsR6 = TransformationCapacityRulesHelper.Results_Rule6(rutesInsSeparateFireComparmentR6 == "yes", DistanceToCommunicationCoreR6);
            }
        }

        private double distanceToCommunicationCoreR6;

        public double[] ResultsR6
        {
            get { return resultsR6; }
            set
            {
                resultsR6 = value;
                OnPropertyChanged("ResultsR6");
            }
        }private double[] resultsR6 = new double[4];


        public string TypeOfFloorStructureR13
        {
            get { return typeOfFloorStructureR13; }
            set
            {
                if (typeOfFloorStructureR13 == value)
                    return;
                typeOfFloorStructureR13 = value;
                OnPropertyChanged("TypeOfFloorStructureR13");
                // Recomputes with the current floor-to-floor height, which stays 0 until that
                // property is set.
                ResultsR13 = TransformationCapacityRulesHelper.Results_Rule13(typeOfFloorStructureR13, FloorToFloorHeightR13);
            }
        }


        private string typeOfFloorStructureR13;

        public double FloorToFloorHeightR13
        {
            get { return floorToFloorHeightR13; }
            set
            {
                if (floorToFloorHeightR13 == value)
                    return;
                floorToFloorHeightR13 = value;
                OnPropertyChanged("FloorToFloorHeightR13");
                // Reads the structure type through its property rather than the field; both return
                // the same stored value.
                ResultsR13 = TransformationCapacityRulesHelper.Results_Rule13(TypeOfFloorStructureR13, floorToFloorHeightR13);
            }
        }

        private double floorToFloorHeightR13;

        public double[] ResultsR13
        {
            get { return resultsR13; }
            set
            {
                resultsR13 = value;
                OnPropertyChanged("ResultsR13");
            }
        }
        private double[] resultsR13 = new double[4];


    }



}
