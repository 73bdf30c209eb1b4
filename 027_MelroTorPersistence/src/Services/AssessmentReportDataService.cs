using Microsoft.EntityFrameworkCore;
using MelroTor.Data.Entities;
using MelroTor.Persistence.Interfaces;
using System.Linq.Expressions;
using Zalbezo.CoreUtils.Interfaces;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace MelroTor.Persistence.Services
{
    /// <summary>
    /// Service for managing assessment report data.
    /// Implements IAssessmentReportDataService, IEntityRepository<AssessmentReportData> interfaces.
    /// </summary>
    public class AssessmentReportDataService : IAssessmentReportDataService
    {
        private readonly MelroTorDBContext _dbContext; // Database context

        /// <summary>
        /// Constructor for AssessmentReportDataService.
        /// </summary>
        /// <param name="context">Database context</param>
        public AssessmentReportDataService(MelroTorDBContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Adds an assessment report data to the database.
        /// </summary>
        /// <param name="assessmentReportData">Assessment report data to be added</param>
        /// <returns>A Task representing the completion of the operation</returns>
        public async Task AddAsync(AssessmentReportData assessmentReportData)
        {
            // The entity's key is filled in by SaveChangesAsync, so the caller's object carries
            // the new Id afterwards.
            _dbContext.Add(assessmentReportData);
            await _dbContext.SaveChangesAsync();

            // Clear change tracker
            _dbContext.Entry(assessmentReportData).State = EntityState.Detached;
        }

        /// <summary>
        /// Gets all assessment report data from the database.
        /// </summary>
        /// <param name="exp">Optional parameter for filtering the data based on assessment specified expression</param>
        /// <returns>List of assessment report data</returns>
        public async Task<List<AssessmentReportData>> GetAllAsync(Expression<Func<AssessmentReportData, bool>> exp = null)
        {
            // Without a filter the Patient navigation is loaded; with a filter it is not, so
            // Patient stays null on filtered results.
            if (exp is null)
                return await _dbContext.AssessmentReportDatas
                                       .Include(r => r.Patient)
                                       .ToListAsync();
            return await _dbContext.AssessmentReportDatas
                                   .Where(exp)
                                   .ToListAsync();
        }

        /// <summary>
        /// Gets first assessment report data based on the specified expression in the database.
        /// </summary>
        /// <param name="exp">Expression for filtering the data.</param>
        /// <returns>The found assessment report data</returns>
        public async Task<AssessmentReportData> GetAsync(Expression<Func<AssessmentReportData, bool>> exp)
        {
            // FirstOrDefaultAsync returns null when nothing matches, so callers must check the
            // result.
            return await _dbContext.AssessmentReportDatas
                                   .Include(r => r.Patient)
                                   .Where(exp)
                                   .FirstOrDefaultAsync();

        }

        /// <summary>
        /// Gets the assessment report data with the specified Id
        /// </summary>
        /// <param name="id">Id of the assessment report data.</param>
        /// <returns>Assosciated assessment report data</returns>
        public async Task<AssessmentReportData> GetById(int id)
        {
            return await GetAsync(x => x.Id == id);
        }

        /// <summary>
        /// Removes an assessment report data from the database.
        /// </summary>
        /// <param name="assessmentReportData">Assessment report data to be removed.</param>
        /// <returns>A Task representing the completion of the operation</returns>
        public async Task RemoveAsync(AssessmentReportData assessmentReportData)
        {
            // A different instance with the same Id may already be tracked; detaching it first
            // lets Remove attach the caller's object without a tracking conflict.
            var local = _dbContext
                        .Set<AssessmentReportData>()
                        .Local
                        .FirstOrDefault(entry => entry.Id.Equals(assessmentReportData.Id));

            if (local != null)
            {
                _dbContext.Entry(local).State = EntityState.Detached;
            }

            // Deleting a report leaves its patient in place; the cascade only runs from patient to
            // reports.
            _dbContext.AssessmentReportDatas.Remove(assessmentReportData);

            await _dbContext.SaveChangesAsync();
            // Detaching after save keeps the context from holding the deleted instance for later
            // calls.
            _dbContext.Entry(assessmentReportData).State = EntityState.Detached;
        }

        /// <summary>
        /// Updates an assessment report data in the database.
        /// </summary>
        /// <param name="assessmentReportData">Assessment report data to be updated.</param>
        /// <returns>A Task representing the completion of the operation</returns>
        public async Task UpdateAsync(AssessmentReportData assessmentReportData)
        {
            // Find checks tracked entities before querying, so it can return an instance this
            // context already holds.
            var assessmentReportDataToUpdate = _dbContext.Set<AssessmentReportData>().Find(assessmentReportData.Id);
            if (assessmentReportDataToUpdate is null)
            {
                // An unknown Id is ignored silently; nothing is inserted and no error is raised.
                return;
            }

            // Only these fields are copied; any other property of the incoming object is not
            // written.
            assessmentReportDataToUpdate.AssessmentDate = assessmentReportData.AssessmentDate;
            assessmentReportDataToUpdate.PatientId = assessmentReportData.PatientId;
            assessmentReportDataToUpdate.PresignedUrl = assessmentReportData.PresignedUrl;
            assessmentReportDataToUpdate.ReportPath = assessmentReportData.ReportPath;
            assessmentReportDataToUpdate.UploadedDate = assessmentReportData.UploadedDate;

            await _dbContext.SaveChangesAsync();
            // Detached so the next Find for this Id reads fresh values from the database.
            _dbContext.Entry(assessmentReportDataToUpdate).State = EntityState.Detached;
        }
    }
}
