using MelroTor.Data.Entities;

namespace MelroTor.Persistence.Interfaces
{
    /// <summary>
    /// Interface for reading patient data.
    /// </summary>
    public interface IReader
    {
        /// <summary>
        /// Reads patients from some source.
        /// </summary>
        Task<IEnumerable<Patient>> GetPatients();
    }
}
