/*
 * Shared constants: the API scope, a display name equal to the full name, and a division field
 * path.
 */
namespace Ixdalin.Alarms.Api
{
    public static class ApiConstants
    {
        public const string Scope = "AlarmsApi";
        public const string FullDisplayName = "Access Management System Alarms API";
        public const string ApiDisplayName = FullDisplayName;
        public const string DivisionIdField = "devices.clientid";
    }
}
