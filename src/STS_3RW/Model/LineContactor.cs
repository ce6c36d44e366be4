namespace STS_3RW.Model
{
    /// <summary>
    /// A line contactor that goes with a soft starter.
    /// </summary>
    public class LineContactor
    {
        /// <summary>
        /// The <see cref="SoftStarter.Model"/> the contactor belongs to.
        /// </summary>
        public string StarterModel { get; set; }

        public string ArticleNumber { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// True when the starter must have this contactor (e.g. inside-delta connection).
        /// </summary>
        public bool IsMandatory { get; set; }
    }
}
