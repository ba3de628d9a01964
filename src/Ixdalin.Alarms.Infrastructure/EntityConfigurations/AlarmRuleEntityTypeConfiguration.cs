/*
 * Maps the AlarmRule aggregate to the AlarmRules table with a domain-assigned key and a
 * row-version token. Its category and default priority are required links that load with every
 * rule query. Its event triggers are deleted with the rule.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class AlarmRuleEntityTypeConfiguration : IEntityTypeConfiguration<AlarmRule>
    {
        public void Configure(EntityTypeBuilder<AlarmRule> builder)
        {
            builder.ToTable("AlarmRules");
            builder.HasKey(r => r.Id);
            builder.Property(r => r.Id).ValueGeneratedNever();
            builder.Ignore(r => r.DomainEvents);
            // The repository's UpdateAsync sets the original value that this token is compared
            // against.
            builder.Property(r => r.RowVersion).IsRowVersion();

            // Restrict stops the deletion of a category or priority row still used by a rule.
            builder.HasOne(r => r.Category).WithMany().HasForeignKey("AlarmCategoryId").IsRequired().OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(r => r.DefaultPriority).WithMany().HasForeignKey("DefaultPriorityId").IsRequired().OnDelete(DeleteBehavior.Restrict);
            builder.Navigation(r => r.Category).AutoInclude();
            builder.Navigation(r => r.DefaultPriority).AutoInclude();

            builder.HasMany(r => r.EventTriggers).WithOne().HasForeignKey("AlarmRuleId").IsRequired().OnDelete(DeleteBehavior.Cascade);
        }
    }
}
