/*
 * Exposes one awaitable call that runs a patient database backup if it is due.
 */
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IPatientDatabaseBackupService
    {
        Task RunBackupIfDueAsync();
    }
}
