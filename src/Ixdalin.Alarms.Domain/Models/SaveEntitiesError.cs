/*
 * Code and optional exception describing why saving the unit of work failed.
 */
using System;

namespace Ixdalin.Alarms.Domain.Models
{
    public class SaveEntitiesError
    {
        public int Code { get; set; }
        public Exception Exception { get; set; }
    }
}
