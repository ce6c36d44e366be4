using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace STS_3RW.Data.Json
{
    /// <summary>
    /// The JSON form of a custom repository file: the repository version it was written with
    /// (which decides whether this version may change it), the application version, and the items.
    /// </summary>
    /// <typeparam name="T">The type of the stored items.</typeparam>
    public class RepositoryFile<T>
    {
        public string Version { get; set; }

        public string ApplicationVersion { get; set; }

        public List<T> Items { get; set; } = new List<T>();

        /// <summary>
        /// The serializer options of the repository files: indented, enums by name, so a file stays
        /// readable and survives reordered enum members.
        /// </summary>
        public static JsonSerializerOptions SerializerOptions { get; } = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// Parses the JSON text; throws JsonException when it is not a repository file.
        /// </summary>
        public static RepositoryFile<T> Parse(string json)
        {
            var file = JsonSerializer.Deserialize<RepositoryFile<T>>(json, SerializerOptions);
            if (file == null || string.IsNullOrWhiteSpace(file.Version) || file.Items == null)
            {
                throw new JsonException("The text is not a repository file (no version or no items).");
            }

            file.Items.RemoveAll(item => item == null);
            return file;
        }

        /// <summary>
        /// The JSON text of the file.
        /// </summary>
        public string ToJson()
        {
            return JsonSerializer.Serialize(this, SerializerOptions);
        }
    }
}
