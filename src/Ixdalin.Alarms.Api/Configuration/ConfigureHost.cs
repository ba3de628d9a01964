/*
 * Turns each child of the HttpServer:Endpoints configuration section into Kestrel listeners. Each
 * child is bound into an EndpointConfiguration and given a port and one or more IP addresses, and
 * each address gets its own Listen call. HTTPS listeners load a certificate inside the listen
 * callback. Services are read from options.ApplicationServices, so this runs only once the host's
 * service provider exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Ixdalin.Ace.Hosting.Common;
using Ixdalin.Ace.Hosting.Configuration;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.Alarms.Api.Configuration
{
	public static class ConfigureHost
	{
		/// <summary>
		/// Configures the kestrel.
		/// </summary>
		/// <param name="options">The options.</param>
		/// <exception cref="ArgumentNullException">options</exception>
		public static void ConfigureKestrel(this KestrelServerOptions options)
		{
			if (options == null)
			{
				throw new ArgumentNullException(nameof(options));
			}

			// GetRequiredService throws if either service is not registered.
			var configuration = options.ApplicationServices.GetRequiredService<IConfiguration>();
			var environment = options.ApplicationServices.GetRequiredService<IHostEnvironment>();

			var endpoints = configuration.GetSection("HttpServer:Endpoints")
				.GetChildren()
				.ToDictionary(section => section.Key, section =>
				{
					EndpointConfiguration endpoint = new EndpointConfiguration();
					section.Bind(endpoint);
					return endpoint;
				});

			foreach (KeyValuePair<string, EndpointConfiguration> pair in endpoints)
			{
				EndpointConfiguration config = pair.Value;
				// A missing port follows the scheme: "https" with no Port gives 443, any other
				// scheme gives 80. The comparison is case-sensitive, so "HTTPS" gets 80.
				int port = config.Port ?? (config.Scheme == "https" ? 443 : 80);
				List<IPAddress> addresses = new List<IPAddress>();

				// The literal host "localhost" yields two listeners on the same port. A host that
				// is not an IP literal, such as a machine name, binds to IPv6Any.
				if (config.Host == "localhost")
				{
					addresses.Add(IPAddress.IPv6Loopback);
					addresses.Add(IPAddress.Loopback);
				}
				else
				{
					if (IPAddress.TryParse(config.Host, out IPAddress address))
					{
						addresses.Add(address);
					}
					else
					{
						addresses.Add(IPAddress.IPv6Any);
					}
				}

				foreach (IPAddress address in addresses)
				{
					options.Listen(address, port, listenOptions =>
					{
						if (config.Scheme != "https")
						{
							return;
						}

						// Runs once per listener, so an https "localhost" endpoint loads its
						// certificate twice; the flag is true outside Development.
						var certificate = CertificateHelper.LoadCertificate(config, !environment.IsDevelopment());
						listenOptions.UseHttps(certificate);
					});
				}
			}
		}
	}
}
