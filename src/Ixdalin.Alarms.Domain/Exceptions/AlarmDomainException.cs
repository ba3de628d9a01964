/*
 * Exception for domain errors such as an unknown category name or a missing alarm rule, optionally
 * wrapping a cause.
 */
using System;

namespace Ixdalin.Alarms.Domain.Exceptions
{
    public class AlarmDomainException : Exception
    {
        public AlarmDomainException(string message)
            : base(message)
        {
        }

        public AlarmDomainException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
