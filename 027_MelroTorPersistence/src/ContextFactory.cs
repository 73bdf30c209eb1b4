using Microsoft.EntityFrameworkCore;

namespace MelroTor.Persistence
{
    /// <summary>
    /// Opens the SQLite patient database at a file path (the settings' SQLLiteFilePath).
    /// </summary>
    public class ContextFactory
    {
        public MelroTorDBContext CreateApplicationDbContext(string path)
        {
            var options = new DbContextOptionsBuilder<MelroTorDBContext>()
                .UseSqlite($"Data Source={path}")
                .Options;

            return new MelroTorDBContext(options);
        }
    }
}
