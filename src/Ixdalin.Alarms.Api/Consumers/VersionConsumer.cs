/*
 * Answers a send-version command by publishing a version fact that describes this API. The fact
 * combines fixed identity text with the executing assembly's version and the product version from
 * that assembly file's version info.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Consumers
{
	internal class VersionConsumer : IConsumer<ISendVersionCommand>
	{
		private readonly ILogger<VersionConsumer> _logger;

		public VersionConsumer(ILogger<VersionConsumer> logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public async Task Consume(ConsumeContext<ISendVersionCommand> context)
		{
			// A null context or message ends the consume without publishing anything.
			if (context?.Message == null)
			{
				return;
			}

			_logger.LogDebug("Received version request");
			await context.Publish<IVersionFact>(HandleMessage(context.Message));
		}

		private IVersionFact HandleMessage(ISendVersionCommand c)
		{
			// This is the assembly that holds this class, so the reported versions are the API's
			// own.
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			string assemblyVersion = executingAssembly.GetName().Version.ToString();
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

			return new VersionFact
			{
				Id = "AccessManagementSystemAlarmApi",
				Name = "Access Management System Alarm API",
				Description = "Provides services related to Alarm for Access Management System.",
				IsApi = true,
				Version = assemblyVersion,
				ProductVersion = versionInfo.ProductVersion,
			};
		}

		/// <summary>
		/// A private concrete type, so that Publish&lt;IVersionFact&gt; gets an object implementing
		/// the interface.
		/// </summary>
		private class VersionFact : IVersionFact
		{
			public string Id { get; set; }
			public string Name { get; set; }
			public string Description { get; set; }
			public bool IsApi { get; set; }
			public string Version { get; set; }
			public string ProductVersion { get; set; }
		}
	}
}
