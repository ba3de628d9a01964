/*
 * Maps the Alarm aggregate to the Alarms table with a domain-assigned key, a row-version
 * concurrency token and required links to the three lookup tables. Details and histories hang off
 * shadow AlarmId keys and are removed with their alarm.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    public class AlarmEntityTypeConfiguration : IEntityTypeConfiguration<Alarm>
    {
        public void Configure(EntityTypeBuilder<Alarm> builder)
        {
            builder.ToTable("Alarms");
            builder.HasKey(a => a.Id);
            // Keys must be set by domain code before Add, because Entity Framework never generates
            // one.
            builder.Property(a => a.Id).ValueGeneratedNever();
            builder.Ignore(a => a.DomainEvents);
            // 450 characters is the longest nvarchar that fits SQL Server's 900-byte index key
            // limit.
            builder.Property(a => a.SourceId).HasMaxLength(450);
            builder.Property(a => a.DivisionId).HasMaxLength(450);
            builder.Property(a => a.Owner).HasMaxLength(450);
            builder.HasIndex(a => a.CreatedOn);
            // The database sets the value on each write; the repository's UpdateAsync replaces the
            // original value that the update compares against.
            builder.Property(a => a.RowVersion).IsRowVersion();

            // These are shadow foreign keys. Restrict makes deleting a lookup row still referenced
            // by an alarm fail instead of cascading.
            builder.HasOne(a => a.AlarmStatus).WithMany().HasForeignKey("AlarmStatusId").IsRequired().OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(a => a.AlarmPriority).WithMany().HasForeignKey("AlarmPriorityId").IsRequired().OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(a => a.AlarmCategory).WithMany().HasForeignKey("AlarmCategoryId").IsRequired().OnDelete(DeleteBehavior.Restrict);
            // Because they are auto-included, every alarm query loads status, priority and
            // category without an Include.
            builder.Navigation(a => a.AlarmStatus).AutoInclude();
            builder.Navigation(a => a.AlarmPriority).AutoInclude();
            builder.Navigation(a => a.AlarmCategory).AutoInclude();

            builder.HasOne(a => a.AlarmRule).WithMany(r => r.Alarms).HasForeignKey(a => a.AlarmRuleId);

            // Deleting an alarm also deletes its details and histories.
            builder.HasMany(a => a.AlarmDetails).WithOne().HasForeignKey("AlarmId").IsRequired().OnDelete(DeleteBehavior.Cascade);
            builder.HasMany(a => a.AlarmHistories).WithOne().HasForeignKey("AlarmId").IsRequired().OnDelete(DeleteBehavior.Cascade);
        }
    }
}
