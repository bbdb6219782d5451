/*
 * Holds two position choices, the communication core (R7) and the service core (R8), for a
 * data-bound view and keeps one result array per choice. Each choice setter ignores an unchanged
 * value. Otherwise it stores the value, notifies the view, and replaces the matching results
 * through TransformationCapacityRulesHelper using that single string.
 */
using RbmCommon;
using RbmCommon.UI;
using ReversibleBIMModule.TC;

namespace ReversibleBIMModule.UI.ViewModels.TransformationCapacity
{
    public class PositionTabViewModel : ViewModelBase
    {
        public string CommunicationCorePositionR7
        {
            get { return communicationCorePositionR7; }
            set
            {
                if (communicationCorePositionR7 == value)
                    return;
                communicationCorePositionR7 = value;
                OnPropertyChanged("CommunicationCorePositionR7");
                // Only a string that differs from the stored one reaches this call, so choosing
                // the same position again neither recomputes nor notifies.
                ResultsR7 = TransformationCapacityRulesHelper.Results_Rule7(communicationCorePositionR7);
            }
        }

        private string communicationCorePositionR7;

        public double[] ResultsR7
        {
            get { return resultsR7; }
            set
            {
                resultsR7 = value;
                OnPropertyChanged("ResultsR7");
            }
        }private double[] resultsR7 = new double[4];


        public string ServiceCorePositionR8
        {
            get { return serviceCorePositionR8; }
            set
            {
                if (serviceCorePositionR8 == value)
                    return;
                serviceCorePositionR8 = value;
                OnPropertyChanged("ServiceCorePositionR8");
                ResultsR8 = TransformationCapacityRulesHelper.Results_Rule8(serviceCorePositionR8);
            }
        }

        private string serviceCorePositionR8;

        public double[] ResultsR8
        {
            get { return resultsR8; }
            set
            {
                resultsR8 = value;
                OnPropertyChanged("ResultsR8");
            }
        }private double[] resultsR8 = new double[4];
    }
}
