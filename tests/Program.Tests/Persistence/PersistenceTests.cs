/*
 * Exercises the patient database end to end on a SQLite file in a temporary folder. StartAsync
 * opens a context on that file and runs the database initializer, whose messages go to a message
 * box that answers OK. The tests then work through the patient and assessment-report services.
 * Dispose clears the connection pools before it deletes the folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MelroTor.Data.Entities;
using MelroTor.Persistence;
using MelroTor.Persistence.Initializers;
using MelroTor.Persistence.Services;
using Microsoft.EntityFrameworkCore;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;

namespace Program.Tests.Persistence
{
    /// <summary>
    /// The patient database through 027's own services, on a file in a temporary folder.
    /// </summary>
    public class PersistenceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and its own
        /// database.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "melrotor-db-" + Guid.NewGuid().ToString("N"));
        private string DatabaseFile => Path.Combine(_folder, "MelroTor.db");

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database file open, which would stop the
            // folder from being deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private async Task<MelroTorDBContext> StartAsync(AnsweringMessageBox messageBox = null)
        {
            var context = new ContextFactory().CreateApplicationDbContext(DatabaseFile);
            // The initializer shows a message when it creates the database; the box answers OK
            // unless a test supplies its own.
            await new DatabaseInitializer(context, messageBox ?? new AnsweringMessageBox(CustomDialogResults.OK))
                .EnsureDatabaseCreated(_folder);
            return context;
        }

        private static Patient NewPatient(string firstName = "Ann", string lastName = "Lee") => new Patient
        {
            FirstName = firstName, LastName = lastName, BirthDate = new DateTime(1980, 5, 17),
            Gender = GenderType.Female, Ethnicity = "n/a", TreatmentPlan = "10 sessions"
        };

        [Fact]
        public async Task NewDatabaseIsCreatedAndASecondStartKeepsItsData()
        {
            var messageBox = new AnsweringMessageBox(CustomDialogResults.OK);
            await using (var context = await StartAsync(messageBox))
            {
                Assert.True(File.Exists(DatabaseFile));
                // A first start on an empty folder announces the new database through the message
                // box.
                Assert.StartsWith("New patient database created", messageBox.Shown[0]);
                await new PatientService(context).AddAsync(NewPatient());
            }

            messageBox = new AnsweringMessageBox(CustomDialogResults.OK);
            await using (var context = await StartAsync(messageBox))
            {
                // A second start on an existing file shows no message.
                Assert.Empty(messageBox.Shown);
                var patients = new PatientService(context);
                var kept = Assert.Single(await patients.GetAllAsync());
                Assert.Equal("Ann", kept.FirstName);

                // Each start sets the patient sequence to 1000, so new ids continue above it.
                var next = NewPatient("Bob");
                await patients.AddAsync(next);
                Assert.Equal(1001, next.Id);
            }
        }

        [Fact]
        public async Task PatientsAndAssessmentReportsAreAddedFoundUpdatedAndDeleted()
        {
            await using var context = await StartAsync();
            var patients = new PatientService(context);
            var reports = new AssessmentReportDataService(context);

            var patient = NewPatient();
            await patients.AddAsync(patient);
            // Any and Get match first and last names regardless of case.
            Assert.True(patients.Any(NewPatient("ANN", "lee")));
            Assert.Equal(patient.Id, patients.Get("ann", "LEE", patient.BirthDate).Id);
            // The overload that takes an id returns null when the names do not match that patient.
            Assert.Null(patients.Get(patient.Id, "Ann", "Other", patient.BirthDate));

            patient.LastName = "Lee-Smith";
            await patients.UpdateAsync(patient);
            Assert.Equal("Lee-Smith", (await patients.GetAsync(x => x.Id == patient.Id)).LastName);

            var report = new AssessmentReportData { PatientId = patient.Id, ReportPath = "reports/a.pdf", AssessmentDate = new DateTime(2026, 1, 2) };
            await reports.AddAsync(report);
            // GetById loads the report together with its patient, so the updated last name is
            // visible through the report.
            var found = await reports.GetById(report.Id);
            Assert.Equal("Lee-Smith", found.Patient.LastName);

            report.ReportPath = "reports/b.pdf";
            report.UploadedDate = new DateTime(2026, 1, 3);
            await reports.UpdateAsync(report);
            found = Assert.Single(await reports.GetAllAsync(x => x.PatientId == patient.Id));
            Assert.Equal("reports/b.pdf", found.ReportPath);
            Assert.Equal(new DateTime(2026, 1, 3), found.UploadedDate);

            await reports.RemoveAsync(report);
            Assert.Null(await reports.GetById(report.Id));

            // Removing a patient removes that patient's reports as well.
            await reports.AddAsync(new AssessmentReportData { PatientId = patient.Id, ReportPath = "reports/c.pdf" });
            await patients.RemoveAsync(patient);
            Assert.Empty(await patients.GetAllAsync());
            Assert.Empty(await reports.GetAllAsync());
        }

        [Fact]
        public async Task PatientWithoutRequiredNameIsRefused()
        {
            await using var context = await StartAsync();
            var patients = new PatientService(context);

            // The database refuses a null last name when saving.
            await Assert.ThrowsAsync<DbUpdateException>(() => patients.AddAsync(NewPatient(lastName: null)));

            // A separate context reads only what reached the file, not entities still tracked by
            // the first context.
            await using var fresh = new ContextFactory().CreateApplicationDbContext(DatabaseFile);
            Assert.Empty(await new PatientService(fresh).GetAllAsync());
        }
    }
}
