/*
 * Starts one in-memory API host, shared by every test in the "Host" collection, together with
 * helpers that drive it over HTTP, SignalR and the mediator. The constructor sets the environment
 * variable, builds the host and creates the database schema, all before any test runs. Bearer
 * tokens come from a password grant against the StandIn client and are cached per user, so each
 * user signs in only once. Clients, hub connections and rule creation all get their tokens through
 * that cache. Rules are created over HTTP and alarms directly through the mediator, and the static
 * helpers send requests and poll.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ixdalin.Alarms.Api.Tests
{
    /// <summary>
    /// xUnit builds a single HostFixture for all test classes marked with this collection's name
    /// and disposes it after the last of them.
    /// </summary>
    [CollectionDefinition(Name)]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
        public const string Name = "Host";
    }

    /// <summary>
    /// One API host in the ComponentTesting environment for all host tests, with tokens from the stand-in's sign-in.
    /// </summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// Static, so every fixture instance uses the same client for token and event calls.
        /// </summary>
        public static readonly HttpClient StandIn = new HttpClient { BaseAddress = new Uri("http://localhost:5001/") };
        /// <summary>
        /// Web defaults give camelCase, case-insensitive names, and the converter writes and reads
        /// enums by name, which response bodies need when they are read into the models.
        /// </summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        /// <summary>
        /// Tokens keyed by user name; if two calls race for an uncached user, both fetch a token
        /// and the later write wins.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

        public HostFixture()
        {
            // This must happen before the factory builds the host, because the host reads its
            // environment at startup; the variable is process-wide.
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "ComponentTesting");
            Factory = new WebApplicationFactory<Startup>();
            // AlarmContext is scoped, so it is resolved from a scope that is disposed when the
            // constructor ends.
            using var scope = Factory.Services.CreateScope();
            scope.ServiceProvider.GetRequiredService<AlarmContext>().Database.EnsureCreated();
        }

        public WebApplicationFactory<Startup> Factory { get; }

        public async Task<string> TokenAsync(string user)
        {
            if (!_tokens.TryGetValue(user, out var token))
            {
                // Password grant in which the password equals the user name.
                var response = await StandIn.PostAsync("connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "password", ["username"] = user, ["password"] = user
                }));
                // Throws on a non-success status, so a user who cannot sign in fails the test and
                // nothing is cached.
                response.EnsureSuccessStatusCode();
                token = _tokens[user] = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString();
            }

            return token;
        }

        /// <summary>
        /// Every call returns a new client on the in-memory server; passing null leaves out the
        /// Authorization header, for unauthenticated requests.
        /// </summary>
        public async Task<HttpClient> ClientAsync(string user = "admin")
        {
            var client = Factory.CreateClient();
            if (user != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await TokenAsync(user));
            }

            return client;
        }

        /// <summary>
        /// The rule is posted as admin with one trigger of the given type in domain "D", and a 201
        /// Created response is required before the Id is read.
        /// </summary>
        public async Task<Guid> CreateRuleAsync(string eventTypeId, Contracts.AlarmCategory category = Contracts.AlarmCategory.Threat)
        {
            var response = await (await ClientAsync()).PostAsJsonAsync("api/AlarmRules", new
            {
                name = "Rule " + eventTypeId,
                alarmCategory = category,
                defaultPriority = Contracts.AlarmPriority.Normal,
                eventTriggers = new[] { new { eventTypeId, eventDomainId = "D" } }
            });
            Assert.Equal(201, (int)response.StatusCode);
            return (await response.Content.ReadFromJsonAsync<AlarmRuleModel>(Json)).Id;
        }

        /// <summary>Creates an alarm of the rule through the mediator, as the event handler does, and returns its id.</summary>
        public async Task<Guid> RaiseAsync(Guid ruleId, string division = "div1", Guid eventGuid = default, bool withDetails = true)
        {
            using var scope = Factory.Services.CreateScope();
            // With withDetails false the command carries null details; the default eventGuid is
            // Guid.Empty.
            var details = withDetails ? new[] { new AlarmDetailModel { EventSourceId = "dev1", EventGuid = eventGuid, EventTypeId = "T" } } : null;
            var result = await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new CreateAlarmCommand(
                ruleId, "Alarm " + ruleId, null, null, null, "dev1", division, details, Contracts.AlarmPriority.Normal, "AlarmsApi"));
            Assert.True(result.Successful);
            // The id is read back afterwards as the newest alarm of the rule by CreatedOn, so
            // older alarms of the same rule are passed over.
            return scope.ServiceProvider.GetRequiredService<IAlarmRepository>().AllWithoutIncludes
                .Where(a => a.AlarmRuleId == ruleId).OrderByDescending(a => a.CreatedOn).First().Id;
        }

        public static async Task<HttpResponseMessage> PutAsync(HttpClient client, string action, object body, Guid? requestId = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, "api/Alarms/" + action) { Content = JsonContent.Create(body) };
            // A new request id is used unless one is given, so a test can send two requests with
            // the same id.
            request.Headers.Add("x-requestid", (requestId ?? Guid.NewGuid()).ToString());
            return await client.SendAsync(request);
        }

        public static async Task<List<AlarmModel>> ActiveAsync(HttpClient client, Guid ruleId)
        {
            // Posts the rule filter and throws unless the status is a success.
            var response = await client.PostAsJsonAsync("api/Alarms/all_active", new { alarmRuleId = ruleId });
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<AlarmModel>>(Json);
        }

        public async Task<HubConnection> ConnectAsync(string user)
        {
            var token = await TokenAsync(user);
            var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(Factory.Server.BaseAddress, "alarmstream"), o =>
                {
                    // WebSockets only; negotiation still goes through the
                    // HttpMessageHandlerFactory below.
                    o.Transports = HttpTransportType.WebSockets;
                    o.AccessTokenProvider = () => Task.FromResult(token);
                    // The TestServer has no network socket, so both negotiation and the socket
                    // itself must use its in-memory handler and client.
                    o.HttpMessageHandlerFactory = _ => Factory.Server.CreateHandler();
                    o.WebSocketFactory = (context, cancellationToken) =>
                    {
                        var client = Factory.Server.CreateWebSocketClient();
                        // The token is also set as a header on the upgrade request, as well as
                        // through AccessTokenProvider.
                        client.ConfigureRequest = r => r.Headers.Authorization = "Bearer " + token;
                        return new ValueTask<WebSocket>(client.ConnectAsync(context.Uri, cancellationToken));
                    };
                })
                .Build();
            // The connection is returned already started, and the caller disposes it.
            await connection.StartAsync();
            return connection;
        }

        /// <summary>Polls until the condition holds, every 200 ms, by default for at most ten seconds.</summary>
        public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition, int tries = 50)
        {
            // A delay follows each failed try, including the last; with tries at 0 or below, the
            // condition is never called and false is returned.
            for (var i = 0; i < tries; i++)
            {
                if (await condition())
                {
                    return true;
                }

                await Task.Delay(200);
            }

            return false;
        }

        /// <summary>Hands the stand-in an event no rule matches, so that only its events API knows it.</summary>
        public static async Task<Guid> PostUnmatchedEventAsync(string text)
        {
            // The status code is not checked; the event's guid is read from the response body.
            var response = await StandIn.PostAsJsonAsync("events", new { eventTypeId = "Unmatched", domainId = "D", text });
            return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("eventGuid").GetGuid();
        }

        /// <summary>
        /// Stops the host; the static StandIn client is left open.
        /// </summary>
        public void Dispose() => Factory.Dispose();
    }
}
