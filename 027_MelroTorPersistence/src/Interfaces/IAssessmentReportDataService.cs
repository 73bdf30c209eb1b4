using Zalbezo.CoreUtils.Interfaces;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.Interfaces
{
    /// <summary>
    /// Service for managing assessment report data.
    /// Extends IEntityRepository<AssessmentReportData> interface.
    /// </summary>
    public interface IAssessmentReportDataService : IEntityRepository<AssessmentReportData>
    {/// <summary>
     /// Gets the assessment report data with the specified Id
     /// </summary>
     /// <param name="id">Id of the assessment report data.</param>
     /// <returns>Assosciated assessment report data</returns>
        Task<AssessmentReportData> GetById(int id);
    }
}
