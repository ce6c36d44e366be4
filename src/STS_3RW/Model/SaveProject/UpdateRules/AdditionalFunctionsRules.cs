using System.Linq;
using System.Text.Json.Nodes;
using STS_3RW.Presenter;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 01.07 the stopping modes were flags; since then one mode is saved (none: coasting).
    /// </summary>
    public class StoppingModeChangeRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.07";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            var mode = GetBool(functions, "PumpStop") ? StoppingMode.PumpStop
                : GetBool(functions, "SoftStop") ? StoppingMode.SoftStop
                : GetBool(functions, "DCBraking") ? StoppingMode.DCBraking
                : StoppingMode.Coasting;
            var removed = Remove(functions, "PumpStop") | Remove(functions, "SoftStop") | Remove(functions, "DCBraking");
            return SetIfMissing(functions, nameof(AdditionalFunctions.StoppingMode), mode.ToString()) | removed;
        }
    }

    /// <summary>
    /// Before 01.08 "Accessory" named the one chosen option; since then each option is a flag.
    /// </summary>
    public class MultipleAccessorySelectionRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.08";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            var accessory = GetString(functions, "Accessory");
            if (AdditionalFunctions.OptionNames.Contains(accessory))
            {
                functions[accessory] = true;
            }

            return Remove(functions, "Accessory");
        }
    }

    /// <summary>
    /// Before 01.10 intense pump cleaning was an option of its own; since then it is pump cleaning.
    /// </summary>
    public class PumpCleaningIntenseUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.10";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            if (GetBool(functions, "PumpCleaningIntense"))
            {
                functions[nameof(AdditionalFunctions.PumpCleaning)] = true;
            }

            return Remove(functions, "PumpCleaningIntense");
        }
    }

    /// <summary>
    /// Before 01.14 motor overload protection was saved as "OverloadProtection".
    /// </summary>
    public class MotorOverloadProtectionUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.14";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            return Move(functions, "OverloadProtection", functions, nameof(AdditionalFunctions.MotorOverloadProtection));
        }
    }

    /// <summary>
    /// Since 01.17 an external display has a connection cable; older files get the shortest.
    /// </summary>
    public class DisplayConnectionCableUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.17";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            if (!GetBool(functions, nameof(AdditionalFunctions.ExternalDisplay))
                || !string.IsNullOrEmpty(GetString(functions, nameof(AdditionalFunctions.DisplayConnectionCable))))
            {
                return false;
            }

            functions[nameof(AdditionalFunctions.DisplayConnectionCable)] = "1.0";
            return true;
        }
    }

    /// <summary>
    /// Since 01.18 stopping modes have a ramp-down time; older files get the form's default.
    /// </summary>
    public class SoftStoppingUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.18";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            var mode = GetString(functions, nameof(AdditionalFunctions.StoppingMode));
            var isStopping = mode != null && mode != nameof(StoppingMode.Coasting);
            return SetIfMissing(functions, nameof(AdditionalFunctions.RampDownTime), isStopping ? AdditionalFunctionsFormPresenter.DefaultRampDownTime : 0);
        }
    }

    /// <summary>
    /// Since 01.19 the panel type is saved: standard with an external display, else none.
    /// </summary>
    public class HMITypeUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.19";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            var type = GetBool(functions, nameof(AdditionalFunctions.ExternalDisplay)) ? HMIType.Standard : HMIType.NA;
            return SetIfMissing(functions, nameof(AdditionalFunctions.HMIType), type.ToString());
        }
    }

    /// <summary>
    /// Since 01.20 ATEX certification has three variants; an older file gets the one the form
    /// would pick, which switches on the protections it certifies.
    /// </summary>
    public class AtexCertificationUpdateRule : SaveModelUpdateRule
    {
        private static readonly string[] Variants =
        {
            nameof(AdditionalFunctions.AtexCertificationWithMotorOverloadProtection),
            nameof(AdditionalFunctions.AtexCertificationWithThermistorMotorProtection),
            nameof(AdditionalFunctions.AtexCertificationWithCompleteMotorProtection)
        };

        public override string SaveVersion => "01.20";

        public override bool Apply(JsonObject file)
        {
            var functions = Functions(file);
            if (!GetBool(functions, nameof(AdditionalFunctions.ATEXCertification)) || Variants.Any(v => GetBool(functions, v)))
            {
                return false;
            }

            // Motor overload protection counts only when the simulation is based on a load class.
            var motorOverload = GetBool(Section(file, nameof(ProjectFile.Parameters)), nameof(ProjectParameters.IsSimulationBasedOnLoadClass))
                && GetBool(functions, nameof(AdditionalFunctions.MotorOverloadProtection));
            var thermistor = GetBool(functions, nameof(AdditionalFunctions.ThermistorMotorProtection));
            functions[!motorOverload ? Variants[1] : thermistor ? Variants[2] : Variants[0]] = true;
            if (!motorOverload)
            {
                functions[nameof(AdditionalFunctions.ThermistorMotorProtection)] = true;
            }

            return true;
        }
    }
}
