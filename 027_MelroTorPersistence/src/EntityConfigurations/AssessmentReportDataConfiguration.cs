using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.EntityConfigurations
{
    /// <summary>
    /// Configuration for AssessmentReportData entity
    /// </summary>
    public class AssessmentReportDataConfiguration : IEntityTypeConfiguration<AssessmentReportData>
    {
        /// <summary>
        /// Configure the AssessmentReportData entity
        /// </summary>
        /// <param name="builder">Entity type builder</param>
        public void Configure(EntityTypeBuilder<AssessmentReportData> builder)
        {
            // Configure properties of the AssessmentReportData entity
            builder.Property(c => c.Id).IsRequired();
            // The key already carries an index, so this extra index only duplicates it.
            builder.HasKey(c => c.Id);
            // The Id is also the lookup key used by GetById.
            builder.HasIndex(c => c.Id);

            // Configure ReportPath property
            builder.Property(r => r.ReportPath).IsRequired();

            // Configure AssessmentDate property
            builder.Property(r => r.AssessmentDate).HasDefaultValueSql("CURRENT_TIMESTAMP");

            // Configure relationship between AssessmentReportData and Patient
            builder.HasOne(r => r.Patient)
                   .WithMany(p => p.ReportData)
                   .HasForeignKey(r => r.PatientId)
                   .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
