using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The soft starter catalogue, read from the dBase table SoftStarter.dbf, one row per starter.
    /// Lists are '|'-separated; option lists are "code=text" pairs. The supported functions take
    /// two fields (FUNCS_A, FUNCS_B), because a dBase III character field holds at most 254
    /// characters.
    /// </summary>
    public class SoftStarterRepository : ISoftStarterRepository
    {
        private readonly BackgroundLoad<IList<SoftStarter>> starters;

        /// <summary>
        /// Initializes an instance of the type <see cref="SoftStarterRepository"/>.
        /// </summary>
        /// <param name="dbPath">The embedded resource name (or file path) of the starter table.</param>
        /// <param name="loadAsync">True to read the table on a background task.</param>
        public SoftStarterRepository(string dbPath, bool loadAsync)
        {
            dbPath.IsArgumentNull();
            starters = new BackgroundLoad<IList<SoftStarter>>(() => Read(dbPath), loadAsync);
        }

        /// <inheritdoc/>
        public IEnumerable<SoftStarter> GetSoftStarters()
        {
            return starters.Value;
        }

        /// <inheritdoc/>
        public SoftStarter GetByModel(string model)
        {
            return starters.Value.FirstOrDefault(s => string.Equals(s.Model, model, StringComparison.Ordinal));
        }

        private static IList<SoftStarter> Read(string dbPath)
        {
            DbaseTable table;
            using (var stream = DataFile.Open(dbPath))
            {
                table = DbaseTable.Read(stream);
            }

            return table.Records.Select(ToStarter).ToList().AsReadOnly();
        }

        private static SoftStarter ToStarter(DbaseRecord record)
        {
            return new SoftStarter
            {
                Model = record.GetString("MODEL"),
                Family = record.GetString("FAMILY"),
                ArticleNumber = record.GetString("ARTICLENO"),
                RatedCurrent = record.GetDouble("IE"),
                MinCurrent = record.GetDouble("IMIN"),
                MinVoltage = record.GetDouble("UMIN"),
                MaxVoltage = record.GetDouble("UMAX"),
                MaxAltitude = record.GetDouble("ALTMAX"),
                MaxTemperature = record.GetDouble("TEMPMAX"),
                MinStartingVoltage = record.GetDouble("USTARTMIN"),
                MaxStartingVoltage = record.GetDouble("USTARTMAX"),
                MaxRampTime = record.GetDouble("RAMPMAX"),
                HasCurrentLimiting = record.GetBool("CURLIM"),
                MaxCurrentLimit = record.GetDouble("CURLIMMAX"),
                SupportsITNetwork = record.GetBool("ITNETWORK"),
                IsFailSafe = record.GetBool("FAILSAFE"),
                HasAdditionalFan = record.GetBool("ADDFAN"),
                IsInsideDelta = record.GetBool("INSDELTA"),
                HasRba = record.GetBool("RBA"),
                OverloadClass = record.GetString("OLCLASS"),
                IsOverloadClassApplicable = record.GetBool("OLCLASSAPP"),
                ThermalTimeConstant = record.GetDouble("THTAU"),
                ThermalCapacity = record.GetDouble("THCAP"),
                Functions = record.GetList("FUNCS_A").Concat(record.GetList("FUNCS_B")).ToArray(),
                StoppingModes = record.GetList("STOPMODES"),
                CommunicationModules = record.GetList("COMMODULES"),
                SafetyLevels = record.GetList("SAFETYLVLS"),
                HMITypes = record.GetList("HMITYPES"),
                ControlSupplyVoltages = record.GetPairs("CTRLVOLTS"),
                TerminalTypes = record.GetPairs("TERMINALS"),
                MainVoltages = record.GetPairs("MAINVOLTS")
            };
        }
    }
}
