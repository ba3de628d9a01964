/*
 * Domain alarm priority as an enumeration class with three fixed instances: Low 1, Normal 2 and
 * High 3. Through Enumeration they compare equal by type and id.
 */
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public class AlarmPriority : Enumeration
    {
        public static readonly AlarmPriority Low = new AlarmPriority(1, nameof(Low));
        public static readonly AlarmPriority Normal = new AlarmPriority(2, nameof(Normal));
        public static readonly AlarmPriority High = new AlarmPriority(3, nameof(High));

        private AlarmPriority(int id, string name)
            : base(id, name)
        {
        }
    }
}
