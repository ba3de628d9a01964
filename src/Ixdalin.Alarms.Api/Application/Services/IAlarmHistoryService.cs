using Ixdalin.Alarms.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services
{
    /// <summary>
    /// Shall provide information about alarm history (AlarmAudits table)
    /// </summary>
    public interface IAlarmHistoryService
    {
        /// <summary>
        /// Query the alarm history data
        /// </summary>
        Task<IList<AlarmAuditTrailModel>> QueryAsync(AlarmHistoryQuery query);
    }
}
