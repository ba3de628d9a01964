/*
 * Maps alarm history entries to the AlarmHistories table under a shadow integer key. The old and
 * new value dictionaries are stored as JSON text.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class AlarmHistoryEntityTypeConfiguration : IEntityTypeConfiguration<AlarmHistory>
    {
        public void Configure(EntityTypeBuilder<AlarmHistory> builder)
        {
            builder.ToTable("AlarmHistories");
            // The class has no key of its own, so this int key lives only in the database.
            builder.Property<int>("Id");
            builder.HasKey("Id");
            builder.Property(h => h.OldValues).HasConversion(JsonConversion.DictionaryConverter, JsonConversion.DictionaryComparer);
            builder.Property(h => h.NewValues).HasConversion(JsonConversion.DictionaryConverter, JsonConversion.DictionaryComparer);
        }
    }
}
