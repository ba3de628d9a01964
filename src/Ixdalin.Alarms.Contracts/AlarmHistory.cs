/*
 * Contract view of one alarm change: who made it, when, and the changed fields' values before and
 * after.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Contracts
{
    public interface AlarmHistory
    {
        DateTimeOffset ChangedOn { get; }
        string ChangedBy { get; }
        IReadOnlyDictionary<string, string> OldValues { get; }
        IReadOnlyDictionary<string, string> NewValues { get; }
    }
}
