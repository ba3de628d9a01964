// Stand-in for the maker's Ixdalin.Ace hosting library: marks enum parameters with AutoRest's x-ms-enum extension.
using System;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    public class AutoRestParameterFilter : IParameterFilter
    {
        public void Apply(OpenApiParameter parameter, ParameterFilterContext context)
        {
            var type = context.ApiParameterDescription?.Type ?? context.ParameterInfo?.ParameterType;
            if (type == null)
            {
                return;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                parameter.Extensions["x-ms-enum"] = AutoRestSchemaFilter.CreateEnumExtension(type);
            }
        }
    }
}
