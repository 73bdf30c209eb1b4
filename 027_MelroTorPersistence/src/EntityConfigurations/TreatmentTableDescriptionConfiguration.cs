using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.EntityConfigurations
{
    /// <summary>
    /// Configuration for TreatmentTableDescription entity.
    /// </summary>
    public class TreatmentTableDescriptionConfiguration : IEntityTypeConfiguration<TreatmentTableDescription>
    {

        /// <summary>
        /// Configures the entity of type TreatmentTableDescription.
        /// </summary>
        /// <param name="builder">Entity type builder</param>
        public void Configure(EntityTypeBuilder<TreatmentTableDescription> builder)
        {
            // Configure properties of the TreatmentTableDescription entity
            builder.Property(c => c.Id).IsRequired();
            // The Id is the key; the table has no other constraints.
            builder.HasKey(c => c.Id);
            // This index duplicates the one the primary key already provides.
            builder.HasIndex(c => c.Id);
        }
    }
}
