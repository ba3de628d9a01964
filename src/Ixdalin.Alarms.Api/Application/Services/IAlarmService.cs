using Ixdalin.Alarms.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services 
{
    /// <summary>
    /// AMS Alarm service to be used for alarm commands to handle alarms.
    /// </summary>
    public interface IAlarmService
    {
        /// <summary>
        ///     Get list of Alarms matching query.
        /// </summary>
        /// <returns>
        ///     Returns list of AlarmModels
        /// </returns>
        Task<IList<AlarmModel>> QueryAsync(AlarmQuery query = null);

        /// <summary>
        ///     Get list of active Alarms from cache.
        /// </summary>
        /// <returns>
        ///     Returns list of AlarmModels
        /// </returns>
        Task<IList<AlarmModel>> GetActiveAlarmsAsync(AlarmQuery query = null);

        /// <summary>
        ///     Get active alarm matching being in the Id passed in as parameter.
        /// </summary>
        /// <param name="alarmId">Id of the alarm.</param>
        /// <returns>
        ///     Returns alarm as AlarmModel.
        /// </returns>
        Task<AlarmModel> GetAlarmAsync(Guid alarmId);

        /// <summary>
        ///     Get total number of new alarms.
        /// </summary>
        /// <returns>
        ///     Returns number of new alarms.
        /// </returns>
        Task<int> GetNumberOfNewAlarmsAsync();

        /// <summary>
        ///     Get total number of in-process alarms.
        /// </summary>
        /// <returns>
        ///     Returns number of in-process alarms.
        /// </returns>
        Task<int> GetNumberOfInProcessAlarmsAsync();

        /// <summary>
        ///     Gets list of users.
        /// </summary>
        /// <returns>
        ///     Returns list of users.
        /// </returns>
        Task<IList<string>> GetUsersAsync();
    }
}
