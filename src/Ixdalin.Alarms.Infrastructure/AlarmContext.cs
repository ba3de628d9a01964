/*
 * Entity Framework Core context for alarms, alarm rules and recorded client requests, which also
 * acts as the unit of work the repositories hand out. SaveEntitiesAsync collects the domain events
 * of tracked entities and clears them. It then saves and publishes the events through MediatR only
 * after the save succeeds, turning a failure into a result with a status code. Change tracker
 * hooks keep enumeration lookup rows out of inserts and updates, and an interceptor maps read rows
 * back to the static instances. An in-memory database gets a fresh row version for each saved row.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Ixdalin.Alarms.Domain.Models;
using Ixdalin.Alarms.Domain.SeedWork;
using Ixdalin.Alarms.Infrastructure.EntityConfigurations;
using Ixdalin.Alarms.Infrastructure.Idempotency;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Ixdalin.Alarms.Infrastructure
{
    public class AlarmContext : DbContext, IUnitOfWork
    {
        /// <summary>
        /// Publishes the domain events in SaveEntitiesAsync; the constructor rejects null.
        /// </summary>
        private readonly IMediator _mediator;

        public AlarmContext(DbContextOptions<AlarmContext> options, IMediator mediator)
            : base(options)
        {
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            // Both hooks are needed: Tracked covers entities attached by Add, Attach or a query,
            // and StateChanged covers later changes such as a state set to Modified. In either
            // case an enumeration drops back to Unchanged.
            ChangeTracker.Tracked += (_, e) => KeepEnumerationUnchanged(e.Entry);
            ChangeTracker.StateChanged += (_, e) => KeepEnumerationUnchanged(e.Entry);
        }

        public DbSet<Alarm> Alarms { get; set; }
        public DbSet<AlarmRule> AlarmRules { get; set; }
        public DbSet<ClientRequest> ClientRequests { get; set; }

        public async Task<SaveEntitiesResult> SaveEntitiesAsync(CancellationToken cancellationToken = default)
        {
            // Only entities deriving from Entity that have pending events are taken. The events
            // are copied and cleared before saving, so if the save throws they are dropped and
            // nothing is published.
            var entities = ChangeTracker.Entries<Entity>()
                .Select(e => e.Entity)
                .Where(e => e.DomainEvents.Count > 0)
                .ToList();
            var domainEvents = entities.SelectMany(e => e.DomainEvents).ToList();
            entities.ForEach(e => e.ClearDomainEvents());

            try
            {
                // Goes through the overridden overload with acceptAllChangesOnSuccess set to true.
                await SaveChangesAsync(cancellationToken);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // A row version that no longer matches, such as one passed to a repository
                // UpdateAsync, ends here as code 409; every other exception becomes code 500.
                return Failed(409, ex);
            }
            catch (Exception ex)
            {
                return Failed(500, ex);
            }

            // Events are published one by one in collected order after the save, so an exception
            // from a handler reaches the caller although the changes are already stored.
            foreach (var domainEvent in domainEvents)
            {
                await _mediator.Publish(domainEvent, cancellationToken);
            }

            return new SaveEntitiesResult { Successful = true };
        }

        /// <summary>
        /// SaveChangesAsync(CancellationToken) and SaveEntitiesAsync both end up in this overload,
        /// so every save of this context passes here.
        /// </summary>
        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            if (Database.IsInMemory())
            {
                // The in-memory store does not generate row versions: give each saved row a new one.
                foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Added || e.State == EntityState.Modified))
                {
                    // Only entity types that have a RowVersion property get one, such as Alarm and
                    // AlarmRule. The value is the 16 bytes of a new Guid.
                    if (entry.Metadata.FindProperty(nameof(Alarm.RowVersion)) != null)
                    {
                        entry.Property(nameof(Alarm.RowVersion)).CurrentValue = Guid.NewGuid().ToByteArray();
                    }
                }
            }

            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The shared interceptor turns materialized lookup rows into the static enumeration
            // instances.
            optionsBuilder.AddInterceptors(EnumerationMaterializationInterceptor.Instance);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Creates one lookup table per enumeration type, each seeded with that type's values.
            modelBuilder.ApplyConfiguration(new EnumerationEntityTypeConfiguration<AlarmStatus>("AlarmStatuses"));
            modelBuilder.ApplyConfiguration(new EnumerationEntityTypeConfiguration<AlarmPriority>("AlarmPriorities"));
            modelBuilder.ApplyConfiguration(new EnumerationEntityTypeConfiguration<AlarmCategory>("AlarmCategories"));
            modelBuilder.ApplyConfiguration(new AlarmEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new AlarmDetailEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new AlarmHistoryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new AlarmRuleEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new AlarmEventTriggerEntityTypeConfiguration());
            // ClientRequest is keyed by the request id, and Name is required.
            modelBuilder.Entity<ClientRequest>(b =>
            {
                b.ToTable("ClientRequests");
                b.HasKey(r => r.Id);
                b.Property(r => r.Name).IsRequired();
            });
        }

        /// <summary>
        /// Wraps the status code and the exception in an unsuccessful result.
        /// </summary>
        private static SaveEntitiesResult Failed(int code, Exception exception) =>
            new SaveEntitiesResult { Successful = false, Error = new SaveEntitiesError { Code = code, Exception = exception } };

        // The enumerations are fixed lookup rows: the static instances the domain assigns are never inserted nor updated.
        private static void KeepEnumerationUnchanged(EntityEntry entry)
        {
            // Only Added and Modified entries become Unchanged; Unchanged, Deleted and Detached
            // entries are left as they are.
            if (entry.Entity is Enumeration && (entry.State == EntityState.Added || entry.State == EntityState.Modified))
            {
                entry.State = EntityState.Unchanged;
            }
        }
    }
}
