namespace STS_3RW.Model
{
    /// <summary>
    /// One main component of the feeder for a soft starter (circuit breaker, fuse, contactor, ...).
    /// A row belongs either to an IEC coordination type or to a UL SCCR type; the other is None.
    /// </summary>
    public class FeederComponent
    {
        /// <summary>
        /// The <see cref="SoftStarter.Model"/> the component belongs to.
        /// </summary>
        public string StarterModel { get; set; }

        /// <summary>
        /// E.g. "CircuitBreaker", "Fuse" or "Contactor".
        /// </summary>
        public string Kind { get; set; }

        public string ArticleNumber { get; set; }

        public string Description { get; set; }

        public CoordinationType CoordinationType { get; set; }

        public SCCRType SCCRType { get; set; }
    }
}
