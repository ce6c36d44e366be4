/*
 * Defines the input elements for a soft starter, mixing text, integer, double and boolean fields,
 * along with a collection type for them.
 */
using STS_3RW.Helpers;

namespace Ralranor.Engine
{
    /// <summary>
    /// Each property holds a reference-type element, so copies of this struct share the same
    /// element instances.
    /// </summary>
    public struct SoftStarterElement
    {
        public InputElement<string> IdElement { get; set; }
        public InputElement<string> ArticleNumber { get; set; }
        public InputElement<int> MaxNumStartsPerHour { get; set; }
        public InputElement<int> OnPeriod { get; set; }
        public InputElement<double> RatedCurrent { get; set; }
        public InputElement<string> OverloadClass { get; set; }
        public InputElement<int> ThermalLoadPercentage { get; set; }
        public InputElement<int> RealStartingTime { get; set; }
        public InputElement<bool> IsOverloadClassApplicable { get; set; }
        public InputElement<bool> HasAdditionalFan { get; set; }
        public InputElement<bool> IsInsideDelta { get; set; }
        public InputElement<string> Family { get; set; }
    }

    /// <summary>
    /// Adds no members to CollectionElement and only fixes its item type to SoftStarterElement.
    /// </summary>
    public class StarterCollection : CollectionElement<SoftStarterElement>
    {
    }
}
