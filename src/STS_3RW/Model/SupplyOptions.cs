/*
 * Builds the choices offered by the supply, site and motor lists, as key/text pairs in shown
 * units. Every list passes a fixed set of numbers through Options, which formats each value at a
 * set number of decimals and uses that same text as both key and shown text. Lists that depend on
 * the unit system pick the SI or ASMS array by MetricSystem. Temperatures are held once in °C and
 * converted for each call.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;

namespace STS_3RW.Model
{
    /// <summary>
    /// The values the supply, site and motor lists offer, in shown units. Keys are the shown value
    /// as DoubleExtensions writes it (what the views parse back), values the text shown.
    /// </summary>
    public static class SupplyOptions
    {
        private static readonly double[] voltagesSI = { 230, 380, 400, 415, 440, 500, 525, 575, 600, 690 };
        private static readonly double[] voltagesASMS = { 200, 208, 220, 230, 380, 440, 460, 480, 575, 600 };
        /// <summary>
        /// Held in °C. For ASMS, Temperatures shows 20 as 20*9/5+32 = 68 °F.
        /// </summary>
        private static readonly double[] temperaturesSI = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };
        private static readonly double[] altitudesSI = { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000 };
        /// <summary>
        /// ASMS altitudes are feet values shown as they stand, not converted from altitudesSI.
        /// </summary>
        private static readonly double[] altitudesASMS = { 0, 1000, 2000, 3300, 5000, 6600, 8200, 9800, 11500, 13100 };
        private static readonly double[] serviceFactors = { 1.0, 1.15, 1.25 };
        private static readonly double[] relStartingCurrentLimits = { 2, 2.5, 3, 3.5, 4, 4.5, 5, 5.5, 6 };

        public static IEnumerable<KeyValuePair<string, string>> Voltages(MetricSystem metric)
        {
            // Each list includes its unit system's Supply default, 400 V or 460 V.
            return Options(metric == MetricSystem.SI ? voltagesSI : voltagesASMS, 0);
        }

        /// <summary>Frequencies, the usual one of the unit system first.</summary>
        public static IEnumerable<KeyValuePair<string, string>> Frequencies(MetricSystem metric)
        {
            // This order puts Supply's default frequency first, 50 Hz for SI and 60 Hz otherwise.
            return Options(metric == MetricSystem.SI ? new double[] { 50, 60 } : new double[] { 60, 50 }, 0);
        }

        /// <summary>The same temperature steps in °C or °F.</summary>
        public static IEnumerable<KeyValuePair<string, string>> Temperatures(MetricSystem metric)
        {
            // Steps of 5 °C become whole °F values (9 °F per step), so zero decimals lose nothing.
            return Options(temperaturesSI.Select(t => UnitConverter.ToDisplay(t, Quantity.Temperature, metric)), 0);
        }

        public static IEnumerable<KeyValuePair<string, string>> Altitudes(MetricSystem metric)
        {
            return Options(metric == MetricSystem.SI ? altitudesSI : altitudesASMS, 0);
        }

        public static IEnumerable<KeyValuePair<string, string>> NumberOfPoles()
        {
            return Options(new double[] { 2, 4, 6, 8 }, 0);
        }

        public static IEnumerable<KeyValuePair<string, string>> ServiceFactors()
        {
            // Two decimals are needed to keep 1.15 and 1.25 exact.
            return Options(serviceFactors, 2);
        }

        /// <summary>The first entry, 0, means no limit.</summary>
        public static IEnumerable<KeyValuePair<string, string>> RelStartingCurrentLimits()
        {
            // Formatting 0 with one decimal, like the limit steps, lets the views parse this key
            // back as 0.
            var noLimit = new KeyValuePair<string, string>(0.0.ToDisplayString(1), LocalizationHelper.GetString("RelStartingCurrentLimit_NoLimit_Description"));
            return new[] { noLimit }.Concat(Options(relStartingCurrentLimits, 1));
        }

        private static IEnumerable<KeyValuePair<string, string>> Options(IEnumerable<double> values, int decimals)
        {
            return values.Select(v => v.ToDisplayString(decimals))
                .Select(text => new KeyValuePair<string, string>(text, text))
                .ToList();
        }
    }
}
