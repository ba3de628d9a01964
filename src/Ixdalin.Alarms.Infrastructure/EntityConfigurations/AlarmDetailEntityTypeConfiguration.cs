/*
 * Maps alarm details to the AlarmDetails table keyed by their Id; the link to the owning alarm is
 * set in the alarm's configuration.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class AlarmDetailEntityTypeConfiguration : IEntityTypeConfiguration<AlarmDetail>
    {
        public void Configure(EntityTypeBuilder<AlarmDetail> builder)
        {
            builder.ToTable("AlarmDetails");
            builder.HasKey(d => d.Id);
        }
    }
}
