// Stand-in for the maker's Ixdalin.Ace hosting library: turns properties wrapped as allOf [ $ref ] back into a plain $ref, which AutoRest reads.
using System.Linq;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    public class AutoRestReverseAllOfPropertiesFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            if (schema.Properties == null)
            {
                return;
            }

            foreach (var pair in schema.Properties.ToList())
            {
                var allOf = pair.Value.AllOf;
                if (allOf != null && allOf.Count == 1 && allOf[0].Reference != null)
                {
                    schema.Properties[pair.Key] = allOf[0];
                }
            }
        }
    }
}
