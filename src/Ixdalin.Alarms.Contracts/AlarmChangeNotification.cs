/*
 * Message that one alarm changed, giving the action taken and optional request and session ids.
 */
using System;

namespace Ixdalin.Alarms.Contracts
{
    public class AlarmChangeNotification
    {
        public Guid AlarmId { get; set; }
        public AlarmChangeAction Action { get; set; }
        public Guid? RequestId { get; set; }
        public Guid? SessionId { get; set; }
    }
}
