/*
 * Contract priority values, numbered like the ids of the domain AlarmPriority enumeration.
 */
namespace Ixdalin.Alarms.Contracts
{
    public enum AlarmPriority
    {
        Low = 1,
        Normal = 2,
        High = 3
    }
}
