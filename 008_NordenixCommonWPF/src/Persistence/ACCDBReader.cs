/*
 * Reads patients, treatment table descriptions and protocol stimulation setup tables from an
 * Access database file through the ACE OLE DB provider. Each method opens its own connection to
 * the file given at construction and runs SELECT * on one table. It then maps each row into an
 * entity by column position, not by name, so the table layouts must match the index order used
 * here. Results are collected fully into lists. The reader and connection are disposed when each
 * method returns or throws.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using MelroTor.Data.Entities;
using MelroTor.Persistence.Interfaces;

namespace Nordenix.Common.WPF.Persistence
{
    /// <summary>
    /// No connection stays open between calls, so the methods can be called in any order and
    /// repeatedly.
    /// </summary>
    public class ACCDBReader : IReader
    {
        /// <summary>
        /// Holds only the provider prefix. The constructor appends the file path, which a readonly
        /// field allows inside a constructor, so C:\data\p.accdb ends the string as Data
        /// Source=C:\data\p.accdb.
        /// </summary>
        private readonly string _connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";

        public ACCDBReader(string filePath)
        {
            _connectionString += filePath;
        }

        /// <summary>
        /// Column 0 is the Id, column 1 the last name and column 2 the first name. Birth date,
        /// gender, handedness, ethnicity and treatment plan follow in columns 3 to 7.
        /// </summary>
        public async Task<IEnumerable<Patient>> GetPatients()
        {
            var patients = new List<Patient>();

            await using var connection = new OleDbConnection(_connectionString);
            connection.Open();
            var command = new OleDbCommand("SELECT * FROM Patients", connection);

            await using var reader = await command.ExecuteReaderAsync();
            while (reader.Read())
            {
                // Gender text "0" becomes Female, and any other value, including an empty one,
                // becomes Male. The birth date is parsed from its string form with the current
                // culture, so an empty (DBNull) value fails to parse. Handedness text is converted
                // with ToEnum.
                var patient = new Patient()
                {
                    Id = Convert.ToInt32(reader.GetValue(0)),
                    FirstName = reader.GetValue(2).ToString(),
                    LastName = reader.GetValue(1).ToString(),
                    BirthDate = Convert.ToDateTime(reader.GetValue(3).ToString()),
                    Gender = reader.GetValue(4).ToString() == "0" ? Zalbezo.Common.DataTypes.Enums.GenderType.Female : Zalbezo.Common.DataTypes.Enums.GenderType.Male,
                    Handedness = reader.GetValue(5).ToString().ToEnum<Zalbezo.Common.DataTypes.Enums.HandednessType>(),
                    Ethnicity = reader.GetValue(6).ToString(),
                    TreatmentPlan = reader.GetValue(7).ToString()
                };

                patients.Add(patient);
            }

            // Rows keep the order the provider returns them in, since SELECT * without ORDER BY
            // fixes no order.
            return patients;
        }

        /// <summary>
        /// Column 0 is the Id, column 1 the table name, and columns 2 to 5 are the four stimulator
        /// description texts.
        /// </summary>
        public async Task<IEnumerable<TreatmentTableDescription>> GetTreatmentTableDescriptions()
        {
            var treatmentTableDescriptions = new List<TreatmentTableDescription>();
            await using var connection = new OleDbConnection(_connectionString);
            connection.Open();
            var command = new OleDbCommand("SELECT * FROM TreatmentTableDescriptions", connection);

            await using var reader = await command.ExecuteReaderAsync();
            while (reader.Read())
            {
                // Convert.ToString turns a DBNull description into an empty string, while
                // Convert.ToInt32 throws on a DBNull Id.
                var treatmentTableDescription = new TreatmentTableDescription
                {
                    Id = Convert.ToInt32(reader.GetValue(0)),
                    TreatmentTableName = Convert.ToString(reader.GetValue(1)),
                    PrimaryMagStimDescription = Convert.ToString(reader.GetValue(2)),
                    SecondaryMagStimDescription = Convert.ToString(reader.GetValue(3)),
                    PrimaryCurrentStimDescription = Convert.ToString(reader.GetValue(4)),
                    SecondaryCurrentStimDescription = Convert.ToString(reader.GetValue(5)),
                };

                treatmentTableDescriptions.Add(treatmentTableDescription);
            }

            return treatmentTableDescriptions;
        }

        /// <summary>
        /// Frequencies are kept as doubles, while times and amplitudes go through Convert.ToInt32.
        /// That call rounds any stored fraction to the nearest integer, with halves going to the
        /// even one, so 2.5 becomes 2. Enable flags use Convert.ToBoolean, which reads any nonzero
        /// number as true.
        /// </summary>
        public async Task<IEnumerable<ProtocolStimSetupTable>> GetProtocolStimSetupTables(int protocolTableIndex)
        {
            // The index is formatted with at least three digits. For example, 7 gives "007" and
            // the table ProtocolStimSetupTable007, 1234 stays "1234", and -7 gives "-007".
            var tableIndex = protocolTableIndex.ToString("000");
            var protocolStimSetupTables = new List<ProtocolStimSetupTable>();
            await using var connection = new OleDbConnection(_connectionString);
            connection.Open();
            var command = new OleDbCommand("SELECT * FROM ProtocolStimSetupTable" + tableIndex, connection);

            await using var reader = await command.ExecuteReaderAsync();
            while (reader.Read())
            {
                // Columns are read in a fixed order. Columns 0 and 1 are the cycle index and name.
                // Columns 2 to 21 are four primary magnetic channels and 22 to 41 four secondary
                // ones, each as enable, waveform, frequency, time and amplitude. Columns 42 to 54
                // and 55 to 67 are the primary and secondary current stimulators. Each has those
                // five values followed by pulsed period, cycle count, DC level, noise flag, filter
                // type, low-pass and high-pass IDs, and frequency divider.
                var protocolStimSetupTable = new ProtocolStimSetupTable
                {
                    StimCycleIndex = Convert.ToInt32(reader.GetValue(0)),
                    StimCycleName = Convert.ToString(reader.GetValue(1)),
                    PrimaryMagStimCh1Enable = Convert.ToBoolean(reader.GetValue(2)),
                    PrimaryMagStimCh1WaveformType = Convert.ToInt32(reader.GetValue(3)),
                    PrimaryMagStimCh1FreqHz = Convert.ToDouble(reader.GetValue(4)),
                    PrimaryMagStimCh1Timemsec = Convert.ToInt32(reader.GetValue(5)),
                    PrimaryMagStimCh1AmplitudeVolts = Convert.ToInt32(reader.GetValue(6)),
                    PrimaryMagStimCh2Enable = Convert.ToBoolean(reader.GetValue(7)),
                    PrimaryMagStimCh2WaveformType = Convert.ToInt32(reader.GetValue(8)),
                    PrimaryMagStimCh2FreqHz = Convert.ToDouble(reader.GetValue(9)),
                    PrimaryMagStimCh2Timemsec = Convert.ToInt32(reader.GetValue(10)),
                    PrimaryMagStimCh2AmplitudeVolts = Convert.ToInt32(reader.GetValue(11)),
                    PrimaryMagStimCh3Enable = Convert.ToBoolean(reader.GetValue(12)),
                    PrimaryMagStimCh3WaveformType = Convert.ToInt32(reader.GetValue(13)),
                    PrimaryMagStimCh3FreqHz = Convert.ToDouble(reader.GetValue(14)),
                    PrimaryMagStimCh3Timemsec = Convert.ToInt32(reader.GetValue(15)),
                    PrimaryMagStimCh3AmplitudeVolts = Convert.ToInt32(reader.GetValue(16)),
                    PrimaryMagStimCh4Enable = Convert.ToBoolean(reader.GetValue(17)),
                    PrimaryMagStimCh4WaveformType = Convert.ToInt32(reader.GetValue(18)),
                    PrimaryMagStimCh4FreqHz = Convert.ToDouble(reader.GetValue(19)),
                    PrimaryMagStimCh4Timemsec = Convert.ToInt32(reader.GetValue(20)),
                    PrimaryMagStimCh4AmplitudeVolts = Convert.ToInt32(reader.GetValue(21)),
                    SecondaryMagStimCh1Enable = Convert.ToBoolean(reader.GetValue(22)),
                    SecondaryMagStimCh1WaveformType = Convert.ToInt32(reader.GetValue(23)),
                    SecondaryMagStimCh1FreqHz = Convert.ToDouble(reader.GetValue(24)),
                    SecondaryMagStimCh1Timemsec = Convert.ToInt32(reader.GetValue(25)),
                    SecondaryMagStimCh1AmplitudeVolts = Convert.ToInt32(reader.GetValue(26)),
                    SecondaryMagStimCh2Enable = Convert.ToBoolean(reader.GetValue(27)),
                    SecondaryMagStimCh2WaveformType = Convert.ToInt32(reader.GetValue(28)),
                    SecondaryMagStimCh2FreqHz = Convert.ToDouble(reader.GetValue(29)),
                    SecondaryMagStimCh2Timemsec = Convert.ToInt32(reader.GetValue(30)),
                    SecondaryMagStimCh2AmplitudeVolts = Convert.ToInt32(reader.GetValue(31)),
                    SecondaryMagStimCh3Enable = Convert.ToBoolean(reader.GetValue(32)),
                    SecondaryMagStimCh3WaveformType = Convert.ToInt32(reader.GetValue(33)),
                    SecondaryMagStimCh3FreqHz = Convert.ToDouble(reader.GetValue(34)),
                    SecondaryMagStimCh3Timemsec = Convert.ToInt32(reader.GetValue(35)),
                    SecondaryMagStimCh3AmplitudeVolts = Convert.ToInt32(reader.GetValue(36)),
                    SecondaryMagStimCh4Enable = Convert.ToBoolean(reader.GetValue(37)),
                    SecondaryMagStimCh4WaveformType = Convert.ToInt32(reader.GetValue(38)),
                    SecondaryMagStimCh4FreqHz = Convert.ToDouble(reader.GetValue(39)),
                    SecondaryMagStimCh4Timemsec = Convert.ToInt32(reader.GetValue(40)),
                    SecondaryMagStimCh4AmplitudeVolts = Convert.ToInt32(reader.GetValue(41)),
                    PrimaryCurrentStimEnable = Convert.ToBoolean(reader.GetValue(42)),
                    PrimaryCurrentStimWaveformType = Convert.ToInt32(reader.GetValue(43)),
                    PrimaryCurrentStimFreqHz = Convert.ToDouble(reader.GetValue(44)),
                    PrimaryCurrentStimTimemsec = Convert.ToInt32(reader.GetValue(45)),
                    PrimaryCurrentStimAmplitudemAmps = Convert.ToInt32(reader.GetValue(46)),
                    PrimaryCurrentStimPulsedModePeriodinmsec = Convert.ToInt32(reader.GetValue(47)),
                    PrimaryCurrentStimPulsedModeNumCycles = Convert.ToInt32(reader.GetValue(48)),
                    PrimaryCurrentStimDCLevelmAmps = Convert.ToInt32(reader.GetValue(49)),
                    PrimaryCurrentStimGenesisEnableNoise = Convert.ToBoolean(reader.GetValue(50)),
                    PrimaryCurrentStimGenesisFilterType = Convert.ToInt32(reader.GetValue(51)),
                    PrimaryCurrentStimGenesisLowPassID = Convert.ToInt32(reader.GetValue(52)),
                    PrimaryCurrentStimGenesisHighPassID = Convert.ToInt32(reader.GetValue(53)),
                    PrimaryCurrentStimGenesisFreqDivider = Convert.ToInt32(reader.GetValue(54)),
                    SecondaryCurrentStimEnable = Convert.ToBoolean(reader.GetValue(55)),
                    SecondaryCurrentStimWaveformType = Convert.ToInt32(reader.GetValue(56)),
                    SecondaryCurrentStimFreqHz = Convert.ToDouble(reader.GetValue(57)),
                    SecondaryCurrentStimTimemsec = Convert.ToInt32(reader.GetValue(58)),
                    SecondaryCurrentStimAmplitudemAmps = Convert.ToInt32(reader.GetValue(59)),
                    SecondaryCurrentStimPulsedModePeriodinmsec = Convert.ToInt32(reader.GetValue(60)),
                    SecondaryCurrentStimPulsedModeNumCycles = Convert.ToInt32(reader.GetValue(61)),
                    SecondaryCurrentStimDCLevelmAmps = Convert.ToInt32(reader.GetValue(62)),
                    SecondaryCurrentStimGenesisEnableNoise = Convert.ToBoolean(reader.GetValue(63)),
                    SecondaryCurrentStimGenesisFilterType = Convert.ToInt32(reader.GetValue(64)),
                    SecondaryCurrentStimGenesisLowPassID = Convert.ToInt32(reader.GetValue(65)),
                    SecondaryCurrentStimGenesisHighPassID = Convert.ToInt32(reader.GetValue(66)),
                    SecondaryCurrentStimGenesisFreqDivider = Convert.ToInt32(reader.GetValue(67)),
                };

                protocolStimSetupTables.Add(protocolStimSetupTable);
            }

            // An empty table yields an empty list, while a table name that does not exist makes
            // the query throw.
            return protocolStimSetupTables;
        }
    }
}
