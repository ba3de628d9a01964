using System.Linq;
using Ixdalin.Alarms.Domain.SeedWork;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Ixdalin.Alarms.Infrastructure
{
    /// <summary>
    /// Hands back the static enumeration instances for the lookup rows a query reads, so that one instance per value is tracked.
    /// </summary>
    public class EnumerationMaterializationInterceptor : IMaterializationInterceptor
    {
        public static readonly EnumerationMaterializationInterceptor Instance = new EnumerationMaterializationInterceptor();

        public object InitializedInstance(MaterializationInterceptionData materializationData, object entity) =>
            entity is Enumeration enumeration
                ? Enumeration.GetAll(entity.GetType()).FirstOrDefault(e => e.Id == enumeration.Id) ?? entity
                : entity;
    }
}
