/*
 * Domain alarm category as an enumeration class with four fixed instances. The private constructor
 * keeps the set closed, and FromName looks a category up by name.
 */
using System;
using System.Linq;
using Ixdalin.Alarms.Domain.Exceptions;
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public class AlarmCategory : Enumeration
    {
        /// <summary>
        /// FromName strips this prefix. For example, "alarmcategorythreat" loses its first 13
        /// characters, leaving "threat", which matches Threat when case is ignored.
        /// </summary>
        private const string ClaimPrefix = "alarmcategory";

        public static readonly AlarmCategory Threat = new AlarmCategory(1, nameof(Threat));
        public static readonly AlarmCategory Critical = new AlarmCategory(2, nameof(Critical));
        public static readonly AlarmCategory Warning = new AlarmCategory(3, nameof(Warning));
        public static readonly AlarmCategory Maintenance = new AlarmCategory(4, nameof(Maintenance));

        private AlarmCategory(int id, string name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Gets the category of a name, either plain ("Threat") or as claimed ("alarmcategorythreat"), ignoring case.
        /// </summary>
        public static AlarmCategory FromName(string name)
        {
            // A null name skips the prefix check. It then matches no category, so the exception
            // below is thrown with an empty name in its message.
            var plain = name != null && name.StartsWith(ClaimPrefix, StringComparison.OrdinalIgnoreCase)
                ? name.Substring(ClaimPrefix.Length)
                : name;
            return GetAll<AlarmCategory>().FirstOrDefault(c => string.Equals(c.Name, plain, StringComparison.OrdinalIgnoreCase))
                ?? throw new AlarmDomainException($"Unknown alarm category '{name}'");
        }
    }
}
