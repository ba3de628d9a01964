/*
 * Names the four kinds of change an alarm can undergo.
 */
namespace Ixdalin.Alarms.Contracts
{
    public enum AlarmChangeAction
    {
        Added,
        Removed,
        Resolved,
        Updated
    }
}
