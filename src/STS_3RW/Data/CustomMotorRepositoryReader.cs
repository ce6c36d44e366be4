using System;
using System.IO;
using STS_3RW.Data.Json;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// Reads the custom motor file and brings its motors into the form the repository keeps:
    /// motors without order number are dropped, every motor is custom, and missing ids and service
    /// factors get their defaults (files of older versions lack them).
    /// </summary>
    public class CustomMotorRepositoryReader
    {
        /// <summary>
        /// The file's content, or null when there is no file; throws IOException or JsonException
        /// when it cannot be read.
        /// </summary>
        public RepositoryFile<Motor> Read(string dbPath)
        {
            if (!File.Exists(dbPath))
            {
                return null;
            }

            return Parse(File.ReadAllText(dbPath));
        }

        /// <summary>
        /// The motors of the JSON text; throws JsonException when it is not a repository file.
        /// </summary>
        public RepositoryFile<Motor> Parse(string json)
        {
            var file = RepositoryFile<Motor>.Parse(json);
            file.Items.RemoveAll(m => string.IsNullOrWhiteSpace(m.OrderNo));
            foreach (var motor in file.Items)
            {
                motor.OrderNo = motor.OrderNo.Trim();
                motor.IsCustom = true;
                if (motor.Id == Guid.Empty)
                {
                    motor.Id = Guid.NewGuid();
                }

                if (motor.ServiceFactor <= 0)
                {
                    motor.ServiceFactor = 1.0;
                }
            }

            return file;
        }
    }
}
