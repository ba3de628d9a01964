/*
 * Contract category values, numbered like the ids of the domain AlarmCategory enumeration.
 */
namespace Ixdalin.Alarms.Contracts
{
    public enum AlarmCategory
    {
        Threat = 1,
        Critical = 2,
        Warning = 3,
        Maintenance = 4
    }
}
