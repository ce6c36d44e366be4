using System.Linq;
using System.Text.Json.Nodes;
using STS_3RW.Presenter;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 01.07 the stopping modes were flags ("SoftStop", "PumpStop", "DCBraking"); since
    /// then one stopping mode is saved (coasting when no flag was set).
    /// </summary>
    public class StoppingModeChangeRule : SaveModelUpdateRule
    {
        public StoppingModeChangeRule()
            : base("01.07")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            if (functions == null)
            {
                return false;
            }

            var mode = GetBool(functions, "PumpStop") ? StoppingMode.PumpStop
                : GetBool(functions, "SoftStop") ? StoppingMode.SoftStop
                : GetBool(functions, "DCBraking") ? StoppingMode.DCBraking
                : StoppingMode.Coasting;
            var removed = functions.Remove("PumpStop") | functions.Remove("SoftStop") | functions.Remove("DCBraking");
            return SetIfMissing(functions, nameof(AdditionalFunctions.StoppingMode), mode.ToString()) | removed;
        }
    }

    /// <summary>
    /// Before 01.08 one accessory could be chosen ("Accessory" named its option); since then each
    /// option is its own flag.
    /// </summary>
    public class MultipleAccessorySelectionRule : SaveModelUpdateRule
    {
        private const string OldName = "Accessory";

        public MultipleAccessorySelectionRule()
            : base("01.08")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            if (!Has(functions, OldName))
            {
                return false;
            }

            var accessory = GetString(functions, OldName);
            functions.Remove(OldName);
            if (accessory != null && AdditionalFunctions.OptionNames.Contains(accessory))
            {
                functions[accessory] = true;
            }

            return true;
        }
    }

    /// <summary>
    /// Before 01.10 intense pump cleaning was an option of its own; since then it is pump
    /// cleaning.
    /// </summary>
    public class PumpCleaningIntenseUpdateRule : SaveModelUpdateRule
    {
        private const string OldName = "PumpCleaningIntense";

        public PumpCleaningIntenseUpdateRule()
            : base("01.10")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            if (!Has(functions, OldName))
            {
                return false;
            }

            var intense = GetBool(functions, OldName);
            functions.Remove(OldName);
            if (intense)
            {
                functions[nameof(AdditionalFunctions.PumpCleaning)] = true;
            }

            return true;
        }
    }

    /// <summary>
    /// Before 01.14 motor overload protection was saved as "OverloadProtection"; since then under
    /// its own name beside the device overload protection.
    /// </summary>
    public class MotorOverloadProtectionUpdateRule : SaveModelUpdateRule
    {
        public MotorOverloadProtectionUpdateRule()
            : base("01.14")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            return functions != null && Move(functions, "OverloadProtection", functions, nameof(AdditionalFunctions.MotorOverloadProtection));
        }
    }

    /// <summary>
    /// Since 01.17 an external display comes with a connection cable; older files with an
    /// external display get the shortest cable, as the additional functions form offers first.
    /// </summary>
    public class DisplayConnectionCableUpdateRule : SaveModelUpdateRule
    {
        private const string ShortestCable = "1.0";

        public DisplayConnectionCableUpdateRule()
            : base("01.17")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            if (!GetBool(functions, nameof(AdditionalFunctions.ExternalDisplay))
                || !string.IsNullOrEmpty(GetString(functions, nameof(AdditionalFunctions.DisplayConnectionCable))))
            {
                return false;
            }

            functions[nameof(AdditionalFunctions.DisplayConnectionCable)] = ShortestCable;
            return true;
        }
    }

    /// <summary>
    /// Since 01.18 the stopping modes other than coasting have a ramp-down time; older files get
    /// the form's default time (none for coasting).
    /// </summary>
    public class SoftStoppingUpdateRule : SaveModelUpdateRule
    {
        public SoftStoppingUpdateRule()
            : base("01.18")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            var mode = GetString(functions, nameof(AdditionalFunctions.StoppingMode));
            var isStopping = mode != null && mode != nameof(StoppingMode.Coasting);
            return SetIfMissing(functions, nameof(AdditionalFunctions.RampDownTime), isStopping ? AdditionalFunctionsFormPresenter.DefaultRampDownTime : 0);
        }
    }

    /// <summary>
    /// Since 01.19 the operator panel type is saved; older files with an external display get the
    /// standard panel, the others none.
    /// </summary>
    public class HMITypeUpdateRule : SaveModelUpdateRule
    {
        public HMITypeUpdateRule()
            : base("01.19")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            var type = GetBool(functions, nameof(AdditionalFunctions.ExternalDisplay)) ? HMIType.Standard : HMIType.NA;
            return SetIfMissing(functions, nameof(AdditionalFunctions.HMIType), type.ToString());
        }
    }

    /// <summary>
    /// Since 01.20 ATEX certification is one of three variants. An older file with ATEX gets the
    /// variant the form would pick: complete or motor overload protection when the simulation is
    /// based on a load class and motor overload protection is chosen, otherwise thermistor
    /// protection; the variant switches on the protections it certifies.
    /// </summary>
    public class AtexCertificationUpdateRule : SaveModelUpdateRule
    {
        public AtexCertificationUpdateRule()
            : base("01.20")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var functions = Section(file, nameof(ProjectFile.AdditionalFunctions));
            var variants = new[]
            {
                nameof(AdditionalFunctions.AtexCertificationWithMotorOverloadProtection),
                nameof(AdditionalFunctions.AtexCertificationWithThermistorMotorProtection),
                nameof(AdditionalFunctions.AtexCertificationWithCompleteMotorProtection)
            };
            if (!GetBool(functions, nameof(AdditionalFunctions.ATEXCertification)) || variants.Any(v => GetBool(functions, v)))
            {
                return false;
            }

            var isLoadClass = GetBool(Section(file, nameof(ProjectFile.Parameters)), nameof(ProjectParameters.IsSimulationBasedOnLoadClass));
            var motorOverload = isLoadClass && GetBool(functions, nameof(AdditionalFunctions.MotorOverloadProtection));
            var thermistor = GetBool(functions, nameof(AdditionalFunctions.ThermistorMotorProtection));
            var variant = motorOverload && thermistor ? variants[2] : motorOverload ? variants[0] : variants[1];
            functions[variant] = true;
            if (variant != variants[0])
            {
                functions[nameof(AdditionalFunctions.ThermistorMotorProtection)] = true;
            }

            return true;
        }
    }
}
