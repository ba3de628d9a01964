using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Models
{
    public class ApiError
    {
        public string Message { get; set; } = default!;
        [Required]
        public int Code { get; set; } = default!;
        [IgnoreDataMember]
        public Exception Exception { get; set; } = default!;
    }
}
