/*
 * Defines the first schema migration for the SQLite patient database. Up creates four tables
 * (Patients, ProtocolStimSetupTable, TreatmentTableDescription and AssessmentReportDatas) and then
 * adds indexes; Down drops the same four tables. AssessmentReportDatas holds the only foreign key,
 * to Patients, with cascade delete. ProtocolStimSetupTable's TreatmentTableId is a plain integer
 * column with no declared relation. Because of that single dependency, Up must create Patients
 * before AssessmentReportDatas, and Down must drop them in the reverse order. Column types follow
 * SQLite's storage classes: bools and ints are INTEGER, doubles are REAL, and strings and
 * DateTimes are TEXT.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MelroTor.Persistence.Migrations
{
    /// <summary>
    /// The schema that the entity configurations map to: a new database is created from it.
    /// </summary>
    [DbContext(typeof(MelroTorDBContext))]
    [Migration("20261213105959_InitialCreate")]
    public class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an INTEGER primary key with the Sqlite:Autoincrement annotation, so SQLite
            // assigns each new patient an id above any id it has handed out before, and ids of
            // deleted patients are not reused. Ethnicity and TreatmentPlan are the only nullable
            // columns, so an insert that leaves the names, BirthDate or any of the integer-coded
            // fields unset is rejected. The integer codes (Gender, Handedness, Diagnosis,
            // RecordingType, Condition) are stored as bare numbers. Their meaning comes from the
            // entity mapping and not from the database.
            migrationBuilder.CreateTable(
                name: "Patients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: false),
                    LastName = table.Column<string>(type: "TEXT", nullable: false),
                    BirthDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Gender = table.Column<int>(type: "INTEGER", nullable: false),
                    Handedness = table.Column<int>(type: "INTEGER", nullable: false),
                    Ethnicity = table.Column<string>(type: "TEXT", nullable: true),
                    Diagnosis = table.Column<int>(type: "INTEGER", nullable: false),
                    RecordingType = table.Column<int>(type: "INTEGER", nullable: false),
                    Condition = table.Column<int>(type: "INTEGER", nullable: false),
                    TreatmentPlan = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key constraint is named PK_Patients and covers Id alone.
                    // AssessmentReportDatas.PatientId refers to this key.
                    table.PrimaryKey("PK_Patients", x => x.Id);
                });

            // Holds one row per stimulation cycle, identified by TreatmentTableId and
            // StimCycleIndex. It is a wide, flat table with no child rows. Four magnetic
            // stimulators (Primary to Fourth) × four channels × five settings (Enable,
            // WaveformType, FreqHz, Timemsec, AmplitudeVolts) give 80 columns. Four current
            // stimulators × thirteen settings give 52 more. With Id, TreatmentTableId,
            // StimCycleIndex and StimCycleName the total is 136 columns. Every setting column is
            // nullable, so a cycle may leave any channel or stimulator unset, and readers must
            // handle null for each.
            migrationBuilder.CreateTable(
                name: "ProtocolStimSetupTable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TreatmentTableId = table.Column<int>(type: "INTEGER", nullable: false),
                    StimCycleIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    StimCycleName = table.Column<string>(type: "TEXT", nullable: true),
                    PrimaryMagStimCh1Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh1WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh1FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryMagStimCh1Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh1AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh2Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh2WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh2FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryMagStimCh2Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh2AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh3Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh3WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh3FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryMagStimCh3Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh3AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh4Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh4WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh4FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryMagStimCh4Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryMagStimCh4AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh1Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh1WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh1FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryMagStimCh1Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh1AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh2Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh2WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh2FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryMagStimCh2Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh2AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh3Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh3WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh3FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryMagStimCh3Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh3AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh4Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh4WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh4FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryMagStimCh4Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryMagStimCh4AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh1Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh1WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh1FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    ThirdMagStimCh1Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh1AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh2Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh2WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh2FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    ThirdMagStimCh2Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh2AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh3Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh3WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh3FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    ThirdMagStimCh3Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh3AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh4Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh4WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh4FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    ThirdMagStimCh4Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdMagStimCh4AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh1Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthMagStimCh1WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh1FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    FourthMagStimCh1Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh1AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh2Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthMagStimCh2WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh2FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    FourthMagStimCh2Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh2AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh3Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthMagStimCh3WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh3FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    FourthMagStimCh3Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh3AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh4Enable = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthMagStimCh4WaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh4FreqHz = table.Column<double>(type: "REAL", nullable: true),
                    FourthMagStimCh4Timemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthMagStimCh4AmplitudeVolts = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimEnable = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimWaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimFreqHz = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryCurrentStimTimemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimAmplitudemAmps = table.Column<double>(type: "REAL", nullable: true),
                    PrimaryCurrentStimPulsedModePeriodinmsec = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimPulsedModeNumCycles = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimDCLevelmAmps = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimGenesisEnableNoise = table.Column<bool>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimGenesisFilterType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimGenesisLowPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimGenesisHighPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    PrimaryCurrentStimGenesisFreqDivider = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimEnable = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimWaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimFreqHz = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryCurrentStimTimemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimAmplitudemAmps = table.Column<double>(type: "REAL", nullable: true),
                    SecondaryCurrentStimPulsedModePeriodinmsec = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimPulsedModeNumCycles = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimDCLevelmAmps = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimGenesisEnableNoise = table.Column<bool>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimGenesisFilterType = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimGenesisLowPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimGenesisHighPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondaryCurrentStimGenesisFreqDivider = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimEnable = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimWaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimFreqHz = table.Column<double>(type: "REAL", nullable: true),
                    ThirdCurrentStimTimemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimAmplitudemAmps = table.Column<double>(type: "REAL", nullable: true),
                    ThirdCurrentStimPulsedModePeriodinmsec = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimPulsedModeNumCycles = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimDCLevelmAmps = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimGenesisEnableNoise = table.Column<bool>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimGenesisFilterType = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimGenesisLowPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimGenesisHighPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    ThirdCurrentStimGenesisFreqDivider = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimEnable = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthCurrentStimWaveformType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimFreqHz = table.Column<double>(type: "REAL", nullable: true),
                    FourthCurrentStimTimemsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimAmplitudemAmps = table.Column<double>(type: "REAL", nullable: true),
                    FourthCurrentStimPulsedModePeriodinmsec = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimPulsedModeNumCycles = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimDCLevelmAmps = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimGenesisEnableNoise = table.Column<bool>(type: "INTEGER", nullable: true),
                    FourthCurrentStimGenesisFilterType = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimGenesisLowPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimGenesisHighPassID = table.Column<int>(type: "INTEGER", nullable: true),
                    FourthCurrentStimGenesisFreqDivider = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is Id only. Nothing in this schema makes TreatmentTableId
                    // plus StimCycleIndex unique, so two rows may carry the same cycle index for
                    // one treatment table.
                    table.PrimaryKey("PK_ProtocolStimSetupTable", x => x.Id);
                });

            // Stores one row per treatment table: a name plus one free-text description for each
            // of the eight stimulators. The column prefixes (Primary to Fourth, MagStim and
            // CurrentStim) match the setting groups in ProtocolStimSetupTable. All of these
            // columns are nullable.
            migrationBuilder.CreateTable(
                name: "TreatmentTableDescription",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TreatmentTableName = table.Column<string>(type: "TEXT", nullable: true),
                    PrimaryMagStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    SecondaryMagStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ThirdMagStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    FourthMagStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    PrimaryCurrentStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    SecondaryCurrentStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ThirdCurrentStimDescription = table.Column<string>(type: "TEXT", nullable: true),
                    FourthCurrentStimDescription = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // This table is keyed by Id alone. The schema declares no foreign key between
                    // it and ProtocolStimSetupTable, so any match on TreatmentTableId is up to the
                    // code that reads both tables.
                    table.PrimaryKey("PK_TreatmentTableDescription", x => x.Id);
                });

            // Each report row must name a patient and a ReportPath. The path is stored as text
            // only; the database does not check that the path exists. AssessmentDate has the SQL
            // default CURRENT_TIMESTAMP, so SQLite fills in the current UTC time as text when an
            // insert leaves the column out. UploadedDate and PresignedUrl are nullable and stay
            // null unless a value is written.
            migrationBuilder.CreateTable(
                name: "AssessmentReportDatas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ReportPath = table.Column<string>(type: "TEXT", nullable: false),
                    AssessmentDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP"),
                    UploadedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PresignedUrl = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key is Id alone, so one patient can have any number of reports, each
                    // with its own autoincremented id.
                    table.PrimaryKey("PK_AssessmentReportDatas", x => x.Id);
                    // With ReferentialAction.Cascade, deleting a Patients row also deletes all of
                    // that patient's rows here. The cascade removes only database rows; it does
                    // nothing to whatever ReportPath or PresignedUrl point at. This constraint
                    // references Patients.Id, which is why Patients is created earlier in Up.
                    table.ForeignKey(
                        name: "FK_AssessmentReportDatas_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // These indexes are created without the unique flag, so they only speed lookups and
            // enforce nothing. Each index is named IX_<table>_<column>.
            migrationBuilder.CreateIndex(
                name: "IX_AssessmentReportDatas_Id",
                table: "AssessmentReportDatas",
                column: "Id");

            // The PatientId index serves queries that list one patient's reports. It also serves
            // the cascade delete, which must find every report row of the patient being removed.
            migrationBuilder.CreateIndex(
                name: "IX_AssessmentReportDatas_PatientId",
                table: "AssessmentReportDatas",
                column: "PatientId");

            // Non-unique index on Patients.Id, following the same IX_<table>_<column> naming as
            // the report indexes.
            migrationBuilder.CreateIndex(
                name: "IX_Patients_Id",
                table: "Patients",
                column: "Id");

            // Non-unique index on ProtocolStimSetupTable.Id. TreatmentTableId, the column cycles
            // are grouped by, gets no index here.
            migrationBuilder.CreateIndex(
                name: "IX_ProtocolStimSetupTable_Id",
                table: "ProtocolStimSetupTable",
                column: "Id");

            // Last step of Up. Down has no matching DropIndex calls because dropping a table in
            // SQLite also removes every index on it.
            migrationBuilder.CreateIndex(
                name: "IX_TreatmentTableDescription_Id",
                table: "TreatmentTableDescription",
                column: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up by dropping tables, which deletes all rows in them.
            // AssessmentReportDatas goes first because its foreign key points at Patients and must
            // be gone before the parent table is dropped.
            migrationBuilder.DropTable(
                name: "AssessmentReportDatas");

            // ProtocolStimSetupTable has no declared foreign keys in either direction, so its
            // position in the drop order does not matter.
            migrationBuilder.DropTable(
                name: "ProtocolStimSetupTable");

            // TreatmentTableDescription likewise has no declared dependencies, so it can be
            // dropped at any point before or after the other tables.
            migrationBuilder.DropTable(
                name: "TreatmentTableDescription");

            // Patients is dropped last, once the only table that references it has been removed.
            migrationBuilder.DropTable(
                name: "Patients");
        }
    }
}
