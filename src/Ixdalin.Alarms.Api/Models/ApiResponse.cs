/*
 * Wraps API results in a success flag, an error on failure and, in the generic form, a payload.
 * Static factories build the success and failure shapes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace Ixdalin.Alarms.Api.Models
{
    public class ApiResponse
    {
        [Required]
        public bool Successful { get; set; }
        public ApiError Error { get; set; }

        /// <summary>
        /// Creates a new instance on each read, so callers never share or mutate one common object.
        /// </summary>
        public static ApiResponse Success => new ApiResponse { Successful = true };

        /// <summary>
        /// The message comes from the exception first, then the given text, then "Unknown error",
        /// so Failed(500, null, "Timeout") gives "Timeout".
        /// </summary>
        public static ApiResponse Failed(int code, Exception exception, string message = null) =>
            new ApiResponse
            {
                Successful = false,
                Error = new ApiError
                {
                    Code = code,
                    Exception = exception,
                    Message = exception?.Message ?? message ?? "Unknown error"
                }
            };

        public static ApiResponse Failed(HttpStatusCode httpStatusCode) => Failed((int) httpStatusCode);
        
        /// <summary>
        /// Takes the message from the standard HTTP reason phrase, so Failed(404) reads "Not
        /// Found".
        /// </summary>
        public static ApiResponse Failed(int code) => new ApiResponse
        {
            Successful = false,
            Error = new ApiError
            {
                Code = code,
                Exception = null,
                Message = ReasonPhrases.GetReasonPhrase(code)
            }
        };
    }

    /// <summary>
    /// Adds a payload; the factories above return only the non-generic shape.
    /// </summary>
    public class ApiResponse<T> : ApiResponse
    {
        public T Payload { get; set; }
    }
}
