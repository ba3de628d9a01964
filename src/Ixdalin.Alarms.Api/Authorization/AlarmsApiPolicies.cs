using System.Collections.Generic;

namespace Ixdalin.Alarms.Api.Authorization
{
    /// <summary>
    /// List of authorization policy names.
    /// </summary>
    public static class AlarmsApiPolicies
    {
        /// <summary>
        /// The request comes from a user that can handle alarms.
        /// </summary>
        public const string CanHandleAlarms = "CanHandleAlarms";
        /// <summary>
        /// The request comes from a user that can view alarm change log.
        /// </summary>
        public const string ViewAlarmsChangeLog = "ViewAlarmsChangeLog";
        /// <summary>
        /// The request comes from a user that can config/edit the alarm categories.
        /// </summary>
        public const string ConfigAlarmCategories = "ConfigAlarmCategories";
    }
}
