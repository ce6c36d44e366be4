using System;
using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model
{
    public interface IMLFBCalculator
    {
        string Calculate(SoftStarter starter, string controlSupplyVoltage, string terminalType, string mainVoltage);
    }

    /// <summary>
    /// Builds the final article number (MLFB): fills the '*' places, left to right, with the codes
    /// of control supply voltage, terminal type and main voltage. A code must be one the starter
    /// offers; an option list the starter does not have takes no code.
    /// </summary>
    public class MLFBCalculator : IMLFBCalculator
    {
        private const char Placeholder = '*';

        public string Calculate(SoftStarter starter, string controlSupplyVoltage, string terminalType, string mainVoltage)
        {
            string codes = CheckedCode(starter.ControlSupplyVoltages, controlSupplyVoltage, nameof(controlSupplyVoltage), starter)
                           + CheckedCode(starter.TerminalTypes, terminalType, nameof(terminalType), starter)
                           + CheckedCode(starter.MainVoltages, mainVoltage, nameof(mainVoltage), starter);

            string articleNumber = starter.ArticleNumber ?? string.Empty;
            int places = articleNumber.Count(c => c == Placeholder);
            if (places != codes.Length)
            {
                throw new ArgumentException(
                    $"The article number {articleNumber} of {starter.Model} has {places} option places, but the chosen codes fill {codes.Length}.");
            }

            int next = 0;
            return new string(articleNumber.Select(c => c == Placeholder ? codes[next++] : c).ToArray());
        }

        private static string CheckedCode(IList<KeyValuePair<string, string>> offered, string code, string optionName, SoftStarter starter)
        {
            bool hasOptions = offered != null && offered.Count > 0;
            if (!hasOptions && string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }

            if (!hasOptions || string.IsNullOrEmpty(code) || !offered.Any(o => o.Key == code))
            {
                throw new ArgumentException($"Starter {starter.Model} does not offer the {optionName} code '{code}'.", optionName);
            }

            return code;
        }
    }
}
