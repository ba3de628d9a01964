namespace Ixdalin.Alarms.Api.Services
{
    /// <summary>
    /// Marks the hosted service that keeps the alarm rule cache up to date.
    /// </summary>
    public interface IAlarmRuleCacheService
    {
    }
}
