/*
 * Domain alarm status as an enumeration class with five fixed instances. The private constructor
 * keeps the set closed, and Enumeration.GetAll finds the instances through their public static
 * fields.
 */
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public class AlarmStatus : Enumeration
    {
        public static readonly AlarmStatus New = new AlarmStatus(1, nameof(New));
        public static readonly AlarmStatus InProgress = new AlarmStatus(2, nameof(InProgress));
        public static readonly AlarmStatus OnHold = new AlarmStatus(3, nameof(OnHold));
        public static readonly AlarmStatus Closed = new AlarmStatus(4, nameof(Closed));
        /// <summary>
        /// Like Closed, this status is left out of the repository's active alarms.
        /// </summary>
        public static readonly AlarmStatus Deleted = new AlarmStatus(5, nameof(Deleted));

        private AlarmStatus(int id, string name)
            : base(id, name)
        {
        }
    }
}
