using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services
{
    using Alarm = Domain.AggregatesModel.AlarmAggregate.Alarm;

    /// <summary>
    ///      For internal use in AlarmsApi. Applies masking data to the <see cref="Alarm"/> or list of <see cref="Alarm"/>s based on the passed in masking rule. 
    /// </summary>
    public interface IAlarmMasker
    {
        /// <summary>
        ///     Returns the masked version of a <see cref="Alarm"/>.
        /// </summary>
        /// <param name="alarm">The <see cref="Alarm"/> to be masked.</param>
        /// <returns>Masked <see cref="Alarm"/></returns>
        Task<Alarm> MaskAlarmAsync(Alarm alarm);

        /// <summary>
        ///     Returns list of masked <see cref="Alarm"/> for the list of <see cref="Alarm"/> passed in based on their <see cref="MaskingRuleVersion"/>.
        /// </summary>
        /// <param name="alarms">List of the <see cref="Alarm"/> to be masked.</param>
        /// <returns>Masked <see cref="Alarm"/> list</returns>
        Task<IList<Alarm>> MaskAlarmsAsync(IList<Alarm> alarms);
    }
}
