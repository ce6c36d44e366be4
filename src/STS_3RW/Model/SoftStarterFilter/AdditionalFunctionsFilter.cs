using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Keeps starters that offer every chosen additional function: each selected bool option by
    /// name in Functions, a stopping mode other than coasting in StoppingModes (with a ramp-down
    /// time within MaxRampTime), the communication module in CommunicationModules, a safety level
    /// other than Without in SafetyLevels and an HMI type other than NA in HMITypes. Coasting needs
    /// no function, so every starter offers it.
    /// </summary>
    public class AdditionalFunctionsFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            AdditionalFunctions functions = context.Functions;
            var selected = functions.SelectedFunctions.ToList();
            return starters.Where(s => Offers(s.Starter, functions, selected)).ToList();
        }

        private static bool Offers(SoftStarter starter, AdditionalFunctions functions, IList<string> selected)
        {
            if (!selected.All(name => Contains(starter.Functions, name)))
            {
                return false;
            }

            if (functions.StoppingMode != StoppingMode.Coasting
                && (!Contains(starter.StoppingModes, functions.StoppingMode.ToString())
                    || functions.RampDownTime > starter.MaxRampTime + FilterValues.Tolerance))
            {
                return false;
            }

            if (functions.HasCommunicationModule && !Contains(starter.CommunicationModules, functions.CommunicationModule))
            {
                return false;
            }

            if (functions.IsSafetyRequired && !Contains(starter.SafetyLevels, functions.SafetyLevel.ToString()))
            {
                return false;
            }

            return functions.HMIType == HMIType.NA || Contains(starter.HMITypes, functions.HMIType.ToString());
        }

        private static bool Contains(string[] values, string value)
        {
            return values != null && values.Contains(value);
        }
    }
}
