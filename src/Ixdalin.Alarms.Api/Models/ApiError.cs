using System;
using System.ComponentModel.DataAnnotations;

namespace Ixdalin.Alarms.Api.Models
{
    public class ApiError
    {
        public string Message { get; set; } = default!;
        [Required]
        public int Code { get; set; } = default!;
        public Exception Exception { get; set; } = default!;
    }
}
