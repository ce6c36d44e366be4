/*
 * Reads the starter catalogue through BackgroundLoad, turning each record into a SoftStarter with
 * ToStarter. It answers two queries from that loaded list: all starters, or the first one with a
 * given model. Both queries read starters.Value, so they share the same list.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The soft starter catalogue, read from SoftStarter.dbf, one row per starter. The supported
    /// functions take two fields (FUNCS_A, FUNCS_B): a dBase III field holds at most 254 characters.
    /// </summary>
    public class SoftStarterRepository : ISoftStarterRepository
    {
        private readonly BackgroundLoad<IList<SoftStarter>> starters;

        public SoftStarterRepository(string dbPath, bool loadAsync)
        {
            starters = new BackgroundLoad<IList<SoftStarter>>(() => DbaseTable.Read(dbPath).Select(ToStarter).ToList(), loadAsync);
        }

        public IEnumerable<SoftStarter> GetSoftStarters()
        {
            // Returns the loaded list itself, in table order, rather than a copy.
            return starters.Value;
        }

        public SoftStarter GetByModel(string model)
        {
            // The comparison is exact and case-sensitive. The first row with that model wins, and
            // a model with no match gives null.
            return starters.Value.FirstOrDefault(s => s.Model == model);
        }

        private static SoftStarter ToStarter(DataRecord record)
        {
            // Functions joins FUNCS_A and then FUNCS_B, so a list split across the two fields is
            // whole again with A's entries first. Every other list or pair property comes from a
            // single field.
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
