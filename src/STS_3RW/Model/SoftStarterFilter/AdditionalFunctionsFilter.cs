using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Keeps starters that offer every chosen additional function: the selected options, a
    /// stopping mode other than coasting (with the ramp-down time within MaxRampTime), the
    /// communication module, a safety level other than Without and an HMI type other than NA.
    /// </summary>
    public class AdditionalFunctionsFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            AdditionalFunctions functions = context.Functions;
            return functions.SelectedFunctions.All(name => Contains(starter.Functions, name))
                   && (functions.StoppingMode == StoppingMode.Coasting
                       || (Contains(starter.StoppingModes, functions.StoppingMode.ToString())
                           && functions.RampDownTime <= starter.MaxRampTime + FilterValues.Tolerance))
                   && (!functions.HasCommunicationModule || Contains(starter.CommunicationModules, functions.CommunicationModule))
                   && (!functions.IsSafetyRequired || Contains(starter.SafetyLevels, functions.SafetyLevel.ToString()))
                   && (functions.HMIType == HMIType.NA || Contains(starter.HMITypes, functions.HMIType.ToString()));
        }

        private static bool Contains(string[] values, string value)
        {
            return values != null && values.Contains(value);
        }
    }
}
