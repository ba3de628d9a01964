/*
 * Settings with defaults for the token authority, a day count to keep, an expiry frequency and the
 * database connection string.
 */
namespace Ixdalin.Alarms.Api.Configuration
{
	public class AlarmApiOptions
	{
		public string AuthorityUrl { get; set; } = "https://localhost:44333";
		public int DaysToKeep { get; set; } = 30;
		public int ExpireFrequency { get; set; } = 60;
		public string ConnectionString { get; set; } = @"Server=(LocalDb)\MSSQLLocalDB;Database=Ixdalin.AlarmDb;Trusted_Connection=True;ConnectRetryCount=0";
	}
}
