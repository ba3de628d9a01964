/*
 * Contract status values, numbered like the ids of the domain AlarmStatus enumeration.
 */
namespace Ixdalin.Alarms.Contracts
{
    public enum AlarmStatus
    {
        New = 1,
        InProgress = 2,
        OnHold = 3,
        Closed = 4,
        Deleted = 5
    }
}
