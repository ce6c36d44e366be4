using System.IO;
using System.Reflection;

namespace STS_3RW.Data
{
    /// <summary>
    /// Opens the catalogue data files. The settings give them as names of resources embedded in
    /// this assembly (e.g. "STS_3RW.DBFiles.Motor.dbf"); a file of that name, if there is one, is
    /// used instead when no such resource exists, so tests and hosts can hand in their own tables.
    /// </summary>
    internal static class DataFile
    {
        /// <summary>
        /// A readable stream of the data file; throws FileNotFoundException when it is neither an
        /// embedded resource nor a file.
        /// </summary>
        public static Stream Open(string dbPath)
        {
            var stream = typeof(DataFile).Assembly.GetManifestResourceStream(dbPath);
            if (stream != null)
            {
                return stream;
            }

            if (File.Exists(dbPath))
            {
                return File.OpenRead(dbPath);
            }

            throw new FileNotFoundException($"The data file '{dbPath}' is neither an embedded resource nor a file.", dbPath);
        }
    }
}
