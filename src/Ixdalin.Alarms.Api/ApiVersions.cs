/*
 * Defines the two API version values, 1.0 and 2.0, shared within this assembly.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Mvc;

namespace Ixdalin.Alarms.Api
{
    [ExcludeFromCodeCoverage]
    public static class ApiVersions
    {
        internal static readonly ApiVersion V1 = new(1, 0);
        internal static readonly ApiVersion V2 = new(2, 0);
    }
}
