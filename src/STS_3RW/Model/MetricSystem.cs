namespace STS_3RW.Model
{
    /// <summary>
    /// The unit system values are shown in; model objects always hold SI values.
    /// </summary>
    public enum MetricSystem
    {
        /// <summary>kW, Nm, kgm², °C, m.</summary>
        SI,

        /// <summary>hp, lb ft, lb ft², °F, ft.</summary>
        ASMS
    }
}
