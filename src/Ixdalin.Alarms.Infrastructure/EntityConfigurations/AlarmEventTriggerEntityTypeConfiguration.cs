/*
 * Maps alarm rule event triggers to the AlarmEventTriggers table. The priority override is an
 * optional shadow foreign key, loaded with every trigger.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class AlarmEventTriggerEntityTypeConfiguration : IEntityTypeConfiguration<AlarmEventTrigger>
    {
        public void Configure(EntityTypeBuilder<AlarmEventTrigger> builder)
        {
            builder.ToTable("AlarmEventTriggers");
            builder.HasKey(t => t.Id);
            // Without IsRequired, PriorityOverrideId may be null and the trigger then has no
            // override.
            builder.HasOne(t => t.PriorityOverride).WithMany().HasForeignKey("PriorityOverrideId").OnDelete(DeleteBehavior.Restrict);
            builder.Navigation(t => t.PriorityOverride).AutoInclude();
        }
    }
}
