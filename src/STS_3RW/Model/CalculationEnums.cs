using System.ComponentModel;

namespace STS_3RW.Model
{
    /// <summary>
    /// How the motor was started when its starting time was measured.
    /// </summary>
    public enum StartingTimeType
    {
        /// <summary>Direct on line, full voltage.</summary>
        DOL,

        /// <summary>Star-delta: the run-up in star sees 1/√3 of the voltage.</summary>
        SD
    }

    /// <summary>
    /// How the load's moment of inertia is found.
    /// </summary>
    public enum MomentOfInertiaEstimatorType
    {
        /// <summary>Entered by the user (or from custom load data).</summary>
        NoMomentOfInertiaEstimator,

        /// <summary>Inertia factor of the load type times the motor's inertia.</summary>
        MomentOfInertiaEstimatorWithKnownTypeOfLoad,

        /// <summary>Inverted from a measured DOL or star-delta starting time.</summary>
        MomentOfInertiaEstimatorWithKnownStartingTime
    }

    /// <summary>
    /// Load class for a selection based on the load class instead of the start simulation; the
    /// first member stands for "no load class".
    /// </summary>
    public enum ReducedOverLoadClassType
    {
        [Description("LoadClass_None_Description")]
        None,

        /// <summary>Normal starting (overload class 10).</summary>
        [Description("LoadClass_Normal_Description")]
        Normal,

        /// <summary>Heavy starting (overload class 20).</summary>
        [Description("LoadClass_Heavy_Description")]
        Heavy
    }

    /// <summary>
    /// IEC coordination type of the feeder (short-circuit protection) in the report.
    /// </summary>
    public enum CoordinationType
    {
        None,
        One,
        Two
    }

    /// <summary>
    /// UL short-circuit current rating of the feeder in the report.
    /// </summary>
    public enum SCCRType
    {
        None,
        Standard,
        High
    }
}
