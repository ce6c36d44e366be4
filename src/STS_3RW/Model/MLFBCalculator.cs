using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using STS_3RW.Helpers;

namespace STS_3RW.Model
{
    /// <summary>
    /// Builds the final article number (MLFB) of a starter from the options of the order.
    /// </summary>
    public interface IMLFBCalculator
    {
        /// <summary>
        /// The starter's article number with its '*' places filled from the codes of the control
        /// supply voltage, terminal type and main voltage, in that order.
        /// </summary>
        string Calculate(SoftStarter starter, string controlSupplyVoltage, string terminalType, string mainVoltage);
    }

    /// <summary>
    /// Fills the '*' places of the base article number, left to right, with the characters of the
    /// chosen codes taken in the order control supply voltage, terminal type, main voltage. A code
    /// must be one the starter offers; an option list the starter does not have takes no code.
    /// </summary>
    public class MLFBCalculator : IMLFBCalculator
    {
        public const char Placeholder = '*';

        public string Calculate(SoftStarter starter, string controlSupplyVoltage, string terminalType, string mainVoltage)
        {
            ArgumentHelper.IsArgumentNull(starter);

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

            var result = new StringBuilder(articleNumber.Length);
            int next = 0;
            foreach (char c in articleNumber)
            {
                result.Append(c == Placeholder ? codes[next++] : c);
            }

            return result.ToString();
        }

        /// <summary>
        /// The code when the starter offers it; empty when the starter has no such option and no
        /// code is given.
        /// </summary>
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
