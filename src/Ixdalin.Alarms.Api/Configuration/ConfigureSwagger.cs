/*
 * Wires Swagger into the alarms service in two steps. AddSwaggerForAlarms registers one document
 * per API version group, XML doc comments, an OAuth2 authorization-code scheme and schema and
 * parameter filters. UseSwaggerForAlarms then serves the JSON and a UI that lists the same groups.
 * Both read group names from IApiVersionDescriptionProvider, so documents and UI endpoints match
 * by group name. The registration step needs the version provider already registered, because it
 * is resolved while the generator options are configured.
 */
using Ixdalin.Ace.Hosting.Swagger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixdalin.Alarms.Api.Configuration
{
    public static class ConfigureSwagger
    {
        /// <summary>
        /// Add Swagger support for documentation
        /// </summary>
        /// <param name="services"></param>
        /// <param name="authority"></param>
        /// <returns></returns>
        public static IServiceCollection AddSwaggerForAlarms(this IServiceCollection services, string authority)
        {
            services.AddSwaggerGen(options =>
            {
                // Resolves the version provider from a provider built out of the registrations
                // made so far. This runs inside the options callback, when the generator's options
                // are first configured.
                var apiVersionProvider = services.BuildServiceProvider().GetRequiredService<IApiVersionDescriptionProvider>();

                foreach (var versionDescription in apiVersionProvider.ApiVersionDescriptions)
                {
                    // Each group name, for example v1, becomes a Swagger document key. It must
                    // match the path segment used in UseSwaggerForAlarms.
                    options.SwaggerDoc(versionDescription.GroupName, CreateInfoForApiVersion(versionDescription));
                }

                // Only XML files directly in the application base directory are loaded, and
                // subfolders are not searched. Every .xml file found there is passed on.
                var xmlFilePaths = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xml", SearchOption.TopDirectoryOnly);
                    
                foreach (var xmlFile in xmlFilePaths)
                {
                    options.IncludeXmlComments(xmlFile, false);
                }

                // The authority is joined by plain string concatenation, so it must end with a
                // slash for connect/authorize and connect/token to resolve under it.
                options.AddSecurityDefinition("oauth2", new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.OAuth2,
                    Flows = new OpenApiOAuthFlows
                    {
                        AuthorizationCode = new OpenApiOAuthFlow
                        {
                            AuthorizationUrl = new Uri(authority + "connect/authorize"),
                            TokenUrl = new Uri(authority + "connect/token"),
                            Scopes = new Dictionary<string, string> { { ApiConstants.Scope, ApiConstants.FullDisplayName } }
                        }
                    }
                });

                // The requirement points at the scheme by the id oauth2, which must equal the name
                // given in AddSecurityDefinition, and asks for the API scope on every operation.
                options.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme
                        {
                            Type = SecuritySchemeType.OAuth2,
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "oauth2"
                            }
                        },
                        new[] { ApiConstants.Scope }
                    },
                });

                options.OperationFilter<SwaggerDefaultValues>();
                options.SchemaFilter<AutoRestSchemaFilter>();
                options.SchemaFilter<AutoRestReverseAllOfPropertiesFilter>();
                options.ParameterFilter<AutoRestParameterFilter>();

                options.EnableAnnotations(false, false);

            });

            return services;
        }

        /// <summary>
        /// Enables Swagger UI for production deployments
        /// </summary>
        /// <param name="app"></param>
        /// <param name="apiVersionProvider"></param>
        /// <returns></returns>
        public static IApplicationBuilder UseSwaggerForAlarms(this IApplicationBuilder app, IApiVersionDescriptionProvider apiVersionProvider)
        {
            // Enable middleware to serve generated Swagger as a JSON endpoint.
            // Default route would be http://<application root>/swagger/v1.1/swagger.json
            app.UseSwagger(options =>
            {
                // Emits the document in Swagger 2.0 format instead of OpenAPI 3.
                options.SerializeAsV2 = true;
            });

            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.), 
            // specifying the Swagger JSON endpoint.
            app.UseSwaggerUI(options =>
            {
                foreach (var description in apiVersionProvider.ApiVersionDescriptions)
                {
                    // For group v1 this yields the endpoint /swagger/v1/swagger.json, labelled
                    // Ixdalin Alarms API V1.
                    options.SwaggerEndpoint($"/swagger/{description.GroupName}/swagger.json", $"Ixdalin Alarms API {description.GroupName.ToUpperInvariant()}");
                }

                options.OAuthClientId("AlarmsApiSwaggerClient");
                options.OAuthClientSecret("Not required");
                options.OAuthRealm("Swagger");
            });

            return app;
        }

        static OpenApiInfo CreateInfoForApiVersion(ApiVersionDescription description)
        {
            var info = new OpenApiInfo()
            {
                Title = "AlarmsClient",
                Version = description.ApiVersion.ToString(),
                Description = "Ixdalin Alarms API provides set of services that allow external systems to interact with a Ixdalin Access Control System alarms."
            };

            // Deprecated versions keep the same text with a trailing note appended.
            if (description.IsDeprecated)
            {
                info.Description += " This API version has been deprecated.";
            }

            return info;
        }
    }
}
