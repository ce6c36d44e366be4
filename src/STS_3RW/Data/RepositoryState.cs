namespace STS_3RW.Data
{
    /// <summary>
    /// The state of a custom repository file after it was read.
    /// </summary>
    public enum RepositoryState
    {
        /// <summary>
        /// Read, or missing (an empty repository).
        /// </summary>
        Ok,

        /// <summary>
        /// Cannot be read: the repository is empty and read-only.
        /// </summary>
        Damaged,

        /// <summary>
        /// Written by a newer repository version: read, but read-only so this version does not
        /// destroy what it does not know.
        /// </summary>
        NewerVersion
    }
}
