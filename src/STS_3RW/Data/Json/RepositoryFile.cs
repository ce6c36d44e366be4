using System.Collections.Generic;

namespace STS_3RW.Data.Json
{
    /// <summary>
    /// The JSON form of a custom repository file: the repository version it was written with
    /// (which decides whether this version may change it), the application version, and the items.
    /// </summary>
    public class RepositoryFile<T>
    {
        public string Version { get; set; }

        public string ApplicationVersion { get; set; }

        public List<T> Items { get; set; } = new List<T>();
    }
}
