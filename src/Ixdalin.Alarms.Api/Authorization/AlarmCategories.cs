namespace Ixdalin.Alarms.Api.Authorization
{
    /// <summary>
    /// Alarm API alarm categories.
    /// </summary>
    public static class AlarmCategories
    {
        /// <summary>
        /// Threat category
        /// </summary>
        public const string AlarmCategoryThreatString   = "alarmcategorythreat";
        /// <summary>
        /// Critical category
        /// </summary>
        public const string AlarmCategoryCriticalString = "alarmcategorycritical";
        /// <summary>
        /// Warning category
        /// </summary>
        public const string AlarmCategoryWarningString  = "alarmcategorywarning";
        /// <summary>
        /// Maintenance category
        /// </summary>
        public const string AlarmCategoryMaintenanceString = "alarmcategorymaintenance";
    }
}
