using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.EntityConfigurations
{
    /// <summary>
    /// Configuration for Patient entity.
    /// </summary>
    public class PatientConfiguration : IEntityTypeConfiguration<Patient>
    {
        /// <summary>
        /// Configures the entity of type Patient.
        /// </summary>
        /// <param name="builder">Entity type builder</param>
        public void Configure(EntityTypeBuilder<Patient> builder)
        {
            // Configure properties of the Patient entity
            builder.Property(c => c.Id).IsRequired();
            // Id is the primary key, and since it is an integer the database assigns its value.
            builder.HasKey(c => c.Id);
            // Indexing the primary key again adds no lookup benefit.
            builder.HasIndex(c => c.Id);

            // Configure other properties and relationships as needed
            builder.Property(c => c.FirstName).IsRequired();
            builder.Property(c => c.LastName).IsRequired();
            // The first name, last name and birth date are required because they form the match
            // used by Any and Get.
            builder.Property(c => c.BirthDate).IsRequired();
        }
    }
}
