namespace STS_3RW.Model
{
    /// <summary>
    /// The unit system values are shown in. Model objects always hold SI values; the metric only
    /// decides how they are shown and parsed (see <see cref="UnitConverter"/>).
    /// </summary>
    public enum MetricSystem
    {
        /// <summary>kW, Nm, kgm², °C, m.</summary>
        SI,

        /// <summary>hp, lb ft, lb ft², °F, ft.</summary>
        ASMS
    }
}
