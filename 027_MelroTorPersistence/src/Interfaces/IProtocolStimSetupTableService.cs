using Zalbezo.CoreUtils.Interfaces;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.Interfaces
{
    /// <summary>
    /// Service for managing protocol stimulation setup tables.
    /// Extends IEntityRepository<ProtocolStimSetupTable> interface.
    /// </summary>
    public interface IProtocolStimSetupTableService : IEntityRepository<ProtocolStimSetupTable>
    {
        /// <summary>
        /// Gets the protocol stimulation setup tables with the specified treatment table index from the database.
        /// </summary>
        /// <param name="treatmentTableIndex">Treatment table index to be found.</param>
        /// <returns>List of protocol stimulation setup tables</returns>
        List<ProtocolStimSetupTable> GetProtocolStimSetupTables(int treatmentTableIndex);
    }
}
