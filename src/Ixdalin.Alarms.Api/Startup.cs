/*
 * Sets up the alarms web service for the host built in Program. ConfigureServices first binds and
 * registers option objects, then adds SignalR, versioning, MVC, security, Swagger, the EF Core
 * AlarmContext and three hosted services. ConfigureContainer adds Autofac modules and the message
 * broker, and Configure builds the request pipeline. Most setup methods are virtual so a derived
 * class can replace them, and the static ConfigureLogging is handed to UseSerilog by Program.
 */
using System;
using System.Reflection;
using Autofac;
using AutoMapper;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Hosting.Authentication;
using Ixdalin.Ace.Hosting.Common;
using Ixdalin.Ace.Hosting.Configuration;
using Ixdalin.Ace.Hosting.Constants;
using Ixdalin.Ace.Hosting.Middleware;
using Ixdalin.Alarms.Api.Configuration;
using Ixdalin.Alarms.Api.Extensions;
using Ixdalin.Alarms.Api.Infrastructure.AutofacModules;
using Ixdalin.Alarms.Api.Services;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Infrastructure;
using Ixdalin.Alarms.Infrastructure.Repositories;
using Ixdalin.MessageBroker.Integration;
using Ixdalin.MessageBroker.Integration.Options;
using Ixdalin.MessageBroker.Integration.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Events;

namespace Ixdalin.Alarms.Api
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class Startup
    {
        /// <summary>
        /// Created once per process, so every AlarmContext in component tests shares one in-memory
        /// database, while separate processes get separate ones.
        /// </summary>
        private static readonly string InMemoryDatabaseName = Guid.NewGuid().ToString();

        public Startup(IConfiguration configuration, IHostEnvironment environment)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            CurrentEnvironment = environment ?? throw new ArgumentNullException(nameof(environment));
        }

        public IHostEnvironment CurrentEnvironment { get; set; }

        public IConfiguration Configuration { get; }
        public AlarmApiOptions AlarmApiOptions { get; private set; }
        public IApiSecretProvider ApiSecretProvider { get; set; }

        public virtual void ConfigureServices(IServiceCollection services)
        {
            // Must run first: it sets AlarmApiOptions and ApiSecretProvider, which the security
            // and Swagger registrations read right after.
            ConfigureOptions(services);
            services.AddSignalRForAlarms();
            services.AddVersioningForAlarms();
            services.AddMvcForAlarms();
            services.AddSecurityForAlarms(AlarmApiOptions.AuthorityUrl, ApiSecretProvider);
            services.AddSwaggerForAlarms(AlarmApiOptions.AuthorityUrl);
            ConfigureAlarmApi(services);
            services.AddAutoMapper(typeof(AlarmModule).Assembly);
        }

        public virtual void ConfigureAlarmApi(IServiceCollection services)
        {
            // The options callback picks the provider when context options are built: component
            // testing gets the in-memory store, and everything else gets SQL Server with the
            // connection string rebuilt from DatabaseOptions.
            services.AddEntityFrameworkSqlServer().AddDbContext<AlarmContext>(options =>
            {
                // use InMemoryDatabase for component tests
                if (CurrentEnvironment.IsComponentTesting())
                {
                    options.UseInMemoryDatabase(InMemoryDatabaseName);
                    return;
                }

                var databaseOptions = Configuration.GetSection("DatabaseOptions").Get<DatabaseOptions>();
                databaseOptions.ConnectionString = ConnectionStringHelper.TransformAceConnectionString(databaseOptions.ConnectionString, databaseOptions.TrustDbCertificate, databaseOptions.InitialCatalog);
                // Unset environment variable for DatabaseOptions connection string
                Environment.SetEnvironmentVariable($"{nameof(DatabaseOptions)}:ConnectionString", null);
                options.UseSqlServer(databaseOptions.ConnectionString,
                    sqlOptions =>
                    {
                        // Migrations are looked up in the assembly that holds AlarmContext, which
                        // Program.Main relies on when it calls Migrate at startup.
                        var migrationsAssembly = typeof(AlarmContext).GetTypeInfo().Assembly.GetName().Name;
                        sqlOptions.MigrationsAssembly(migrationsAssembly);
                        // Transient SQL errors are retried up to 10 times with delays capped at 30
                        // seconds; null adds no error numbers beyond the provider's defaults.
                        sqlOptions.EnableRetryOnFailure(maxRetryCount: 10,
                            maxRetryDelay: TimeSpan.FromSeconds(30),
                            errorNumbersToAdd: null);
                    });
            });

            // Hosted services start in this order, so the rule cache is loaded before the message
            // broker and the cleaner start.
            services.AddHostedService<AlarmRuleCacheService>();
            services.AddHostedService<MessageBrokerService>();
            services.AddHostedService<AlarmRepositoryCleaner>();
        }

        public virtual void ConfigureContainer(ContainerBuilder builder)
        {
            builder.RegisterModule(new AlarmModule());
            builder.RegisterModule(new MediatorModule());
            builder.AddMessageBroker(new MessageBrokerConfiguration(), CurrentEnvironment.IsDevelopment());
        }

        public void Configure(IApplicationBuilder app, Microsoft.AspNetCore.Mvc.ApiExplorer.IApiVersionDescriptionProvider apiVersionProvider)
        {
            // Development shows detailed exception pages, while other environments send HSTS
            // headers instead.
            if (CurrentEnvironment.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }

            app.UseHttpsRedirection();
            app.UseMiddleware<HostFilteringMiddleware>();
            app.UseMiddleware<SerilogMiddleware>();
            app.UseSwaggerForAlarms(apiVersionProvider);
            // Authentication and authorization sit between routing and endpoints so they can see
            // the matched endpoint and its policies before controllers and hubs run.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseSignalRForAlarms();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }

        protected virtual void ConfigureOptions(IServiceCollection services)
        {
            // Validation receives true outside development and false in it; the same instance is
            // registered and later passed to the ApiOptions defaults and to ApiSecretProvider.
            var httpServerConfiguration = Configuration.GetSection("HttpServer").Get<HttpServerConfiguration>();
            httpServerConfiguration.ValidateConfiguration(!CurrentEnvironment.IsDevelopment());
            services.AddSingleton(httpServerConfiguration);

            // A missing AlarmApiOptions section yields a default instance rather than null, so
            // later reads of AuthorityUrl do not fail on a null object.
            AlarmApiOptions = Configuration.GetSection(nameof(AlarmApiOptions))?.Get<AlarmApiOptions>()
                ?? new();
            services.AddSingleton(AlarmApiOptions);

            var apiOptions = new ApiOptions
            {
                AuthorityUrl = AlarmApiOptions.AuthorityUrl
            };
            apiOptions.SetDefaultOptions(httpServerConfiguration, ApiConstants.Scope,
                ApiConstants.FullDisplayName);
            services.AddSingleton(apiOptions);

            var hostingOptions = Configuration.GetSection(nameof(HostingOptions)).Get<HostingOptions>();
            services.AddSingleton(hostingOptions);

            // Missing broker settings fall back to defaults, which are still validated before
            // registration.
            var messageBrokerSettings = Configuration
                                            .GetSection(nameof(MessageBrokerSettings))
                                            .Get<MessageBrokerSettings>()
                                        ?? new();
            messageBrokerSettings.ValidateOptions();
            services.AddSingleton(messageBrokerSettings);

            ApiSecretProvider = new ApiSecretProvider(CurrentEnvironment, httpServerConfiguration, apiOptions);
        }

        public static void ConfigureLogging(HostBuilderContext hostContext, LoggerConfiguration config)
        {
            // Settings from configuration are applied first, then a file sink and a console sink
            // with the same line format are added. The file sink accepts every level from Verbose
            // upward, rolls daily and whenever a file reaches 100,000,000 bytes, and keeps the 7
            // newest files; the rolling sink inserts its period stamp after the trailing hyphen in
            // the name.
            config.ReadFrom.Configuration(hostContext.Configuration)
                .Enrich.FromLogContext()
                .WriteTo
                .File($"{PathConstants.LogPath}/{hostContext.HostingEnvironment.ApplicationName}-.log",
                    LogEventLevel.Verbose,
                    rollOnFileSizeLimit: true,
                    fileSizeLimitBytes: 100000000,
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 7,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} {Level:u3} {Message:lj}{NewLine}{Exception}")
                .WriteTo.Console(outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} {Level:u3} {Message:lj}{NewLine}{Exception}");
        }
    }
}
