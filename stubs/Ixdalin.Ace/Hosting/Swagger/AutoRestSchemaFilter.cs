// Stand-in for the maker's Ixdalin.Ace hosting library: marks enum schemas with AutoRest's x-ms-enum extension.
using System;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    public class AutoRestSchemaFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            if (context.Type.IsEnum)
            {
                schema.Extensions["x-ms-enum"] = CreateEnumExtension(context.Type);
            }
        }

        internal static OpenApiObject CreateEnumExtension(Type enumType)
        {
            return new OpenApiObject
            {
                ["name"] = new OpenApiString(enumType.Name),
                ["modelAsString"] = new OpenApiBoolean(false)
            };
        }
    }
}
