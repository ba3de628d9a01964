using System;

namespace Ixdalin.Alarms.Infrastructure.Idempotency
{
    /// <summary>
    /// A request already handled, kept to recognise its repetitions.
    /// </summary>
    public class ClientRequest
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime Time { get; set; }
    }
}
