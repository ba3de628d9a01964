/*
 * Describes a failed call by code and message, and [IgnoreDataMember] keeps the exception itself
 * out of serialized output.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Models
{
    public class ApiError
    {
        public string Message { get; set; }
        [Required]
        public int Code { get; set; }
        [IgnoreDataMember]
        public Exception Exception { get; set; }
    }
}
