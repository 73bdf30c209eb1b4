using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.EntityConfigurations
{
    /// <summary>
    /// Configuration for ProtocolStimSetupTable entity.
    /// </summary>
    public class ProtocolStimSetupTableConfiguration : IEntityTypeConfiguration<ProtocolStimSetupTable>
    {
        /// <summary>
        /// Configures the entity of type ProtocolStimSetupTable.
        /// </summary>
        /// <param name="builder">Entity type builder</param>
        public void Configure(EntityTypeBuilder<ProtocolStimSetupTable> builder)
        {
            // Configure properties of the ProtocolStimSetupTable entity
            builder.Property(c => c.Id).IsRequired();
            // The Id is the key; the table has no other constraints.
            builder.HasKey(c => c.Id);
            // This index duplicates the one the primary key already provides.
            builder.HasIndex(c => c.Id);
        }
    }
}
