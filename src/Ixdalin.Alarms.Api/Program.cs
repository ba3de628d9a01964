/*
 * Starts the alarms service: it builds the host, brings the alarm database schema up to date, then
 * runs until shutdown. The host builder picks a content root and wires Autofac as the container,
 * Kestrel with Startup as the web pipeline, layered JSON, environment and command-line
 * configuration, and Serilog through Startup.ConfigureLogging. Schema work runs in its own scope
 * before RunAsync, so hosted services and requests start only once the database exists.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac.Extensions.DependencyInjection;
using Ixdalin.Alarms.Api.Configuration;
using Ixdalin.Alarms.Api.Extensions;
using Ixdalin.Alarms.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;

namespace Ixdalin.Alarms.Api
{
    [ExcludeFromCodeCoverage]
    public static class Program
    {
        public static Task Main(string[] args)
        {
            // Passing --console opens a new console window through the Win32 AllocConsole call, so
            // console log output has somewhere to appear.
            if (args.Contains("--console"))
            {
                ConfigureConsole();
            }

            var host = CreateHostBuilder(args).Build();
            using (var scope = host.Services.CreateScope())
            {
                // The in-memory provider used for component testing is not relational and cannot
                // run migrations, so it gets EnsureCreated instead, while SQL Server applies
                // pending migrations from the migrations assembly set in Startup.
                var alarmContext = scope.ServiceProvider.GetService<AlarmContext>();
                if (alarmContext.Database.IsRelational())
                    alarmContext.Database.Migrate();
                else
                    alarmContext.Database.EnsureCreated();
            }
            return host.RunAsync();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            var directory = Directory.GetCurrentDirectory();

            // A Windows service does not start in its install folder, so the content root, and
            // with it the appsettings files, comes from the executable's directory instead.
            if (WindowsServiceHelpers.IsWindowsService())
            {
                var exeLocation = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                directory = Path.GetDirectoryName(exeLocation);
            }
            else
            {
                // Any failure reading the console size or setting the title is only reported and
                // does not stop startup.
                try
                {
                    var height = Console.WindowHeight;
                    Console.Title = ThisAssembly.AssemblyName;
                }
                catch
                {
                    Console.WriteLine("Console title cannot be set");
                }
            }

            // Configuration sources added later override earlier ones, so appsettings.User.json
            // beats the environment file and appsettings.json, and environment variables and
            // command-line arguments beat all three.
            var host = Host
                .CreateDefaultBuilder(args)
                .UseEnvironment(Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? Environments.Production)
                .UseServiceProviderFactory(new AutofacServiceProviderFactory())
                .ConfigureWebHostDefaults(
                    config =>
                    {
                        config.ConfigureKestrel(options => ConfigureHost.ConfigureKestrel(options))
                            .UseStartup<Startup>();
                    })
                .ConfigureAppConfiguration((hostingContext, config) =>
                     config.AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
                         .AddJsonFile($"appsettings.{hostingContext.HostingEnvironment.EnvironmentName}.json", optional: true, reloadOnChange: true)
                         .AddJsonFile($"appsettings.User.json", optional: true, reloadOnChange: true)
                         .AddEnvironmentVariables()
                         .AddCommandLine(args)
                 )
                .UseContentRoot(directory)
                .UseSerilog(Startup.ConfigureLogging);

            return host;
        }

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        private static void ConfigureConsole()
        {
            AllocConsole();
        }
    }
}
