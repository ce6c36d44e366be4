namespace STS_3RW.Data
{
    /// <summary>
    /// The state of a custom repository file after it was read.
    /// </summary>
    public enum RepositoryState
    {
        /// <summary>
        /// The file was read (or is missing, which is an empty repository).
        /// </summary>
        Ok,

        /// <summary>
        /// The file exists but cannot be read; the repository is empty and read-only.
        /// </summary>
        Damaged,

        /// <summary>
        /// The file was written by a newer repository version; it is read but kept read-only so
        /// this version does not destroy what it does not know.
        /// </summary>
        NewerVersion
    }
}
