using System.ComponentModel;

namespace STS_3RW.Model
{
    /// <summary>
    /// How the motor was started when its starting time was measured: direct on line or star-delta.
    /// </summary>
    public enum StartingTimeType
    {
        DOL,
        SD
    }

    /// <summary>
    /// How the load's moment of inertia is found: entered, from the load type, or from a measured
    /// starting time.
    /// </summary>
    public enum MomentOfInertiaEstimatorType
    {
        NoMomentOfInertiaEstimator,
        MomentOfInertiaEstimatorWithKnownTypeOfLoad,
        MomentOfInertiaEstimatorWithKnownStartingTime
    }

    /// <summary>
    /// Load class for a selection by load class instead of the start simulation (Normal = overload
    /// class 10, Heavy = class 20).
    /// </summary>
    public enum ReducedOverLoadClassType
    {
        [Description("LoadClass_None_Description")]
        None,

        [Description("LoadClass_Normal_Description")]
        Normal,

        [Description("LoadClass_Heavy_Description")]
        Heavy
    }

    /// <summary>
    /// IEC coordination type of the feeder in the report.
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
