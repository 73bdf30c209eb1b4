using MelroTor.Data.Entities;
using Microsoft.EntityFrameworkCore;

namespace MelroTor.Persistence
{
    /// <summary>
    /// The patient database: patients, their assessment reports and the treatment tables, shaped by
    /// the configurations in EntityConfigurations.
    /// </summary>
    public class MelroTorDBContext : DbContext
    {
        public MelroTorDBContext(DbContextOptions<MelroTorDBContext> options) : base(options)
        {
        }

        public DbSet<Patient> Patients { get; set; }

        public DbSet<AssessmentReportData> AssessmentReportDatas { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(MelroTorDBContext).Assembly);
        }
    }
}
