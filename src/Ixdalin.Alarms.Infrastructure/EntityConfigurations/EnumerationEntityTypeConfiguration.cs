/*
 * Generic mapping for an enumeration lookup table. The table name comes from the constructor, Ids
 * are fixed by the enumeration values, and Name is required and at most 200 characters long. The
 * rows are seeded from every declared value.
 */
using Ixdalin.Alarms.Domain.SeedWork;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class EnumerationEntityTypeConfiguration<T> : IEntityTypeConfiguration<T>
        where T : Enumeration
    {
        private readonly string _table;

        public EnumerationEntityTypeConfiguration(string table)
        {
            _table = table;
        }

        public void Configure(EntityTypeBuilder<T> builder)
        {
            builder.ToTable(_table);
            builder.HasKey(e => e.Id);
            builder.Property(e => e.Id).ValueGeneratedNever();
            builder.Property(e => e.Name).HasMaxLength(200).IsRequired();
            builder.HasData(Enumeration.GetAll<T>());
        }
    }
}
