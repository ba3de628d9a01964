/*
 * Drives each feature of the alarms API end to end through the shared HostFixture host: alarm rule
 * and alarm endpoints, history queries, the SignalR stream, events and version commands arriving
 * over the bus, the hosted cleaner, Swagger and the authorization policies. The host and its data
 * outlive single tests, so most tests make a rule with a fresh event type and read back only that
 * rule's alarms, and counters are compared with values read earlier in the same test. Asynchronous
 * effects, over the bus, the hub or the cleaner, are polled with EventuallyAsync rather than
 * asserted at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Autofac;
using Ixdalin.Alarms.Api.Configuration;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Api.Services;
using Ixdalin.Alarms.Contracts;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Infrastructure;
using Ixdalin.MessageBroker.Integration.Services;
using MassTransit;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixdalin.Alarms.Api.Tests.HostFixture;

namespace Ixdalin.Alarms.Api.Tests
{
    /// <summary>
    /// One test for each feature of the API, through the host as Program and Startup build it.
    /// </summary>
    [Collection(HostCollection.Name)]
    public class FeatureTests
    {
        /// <summary>
        /// One fixture serves every test class in the collection, and xUnit runs a collection's
        /// tests one after another, so whatever earlier tests wrote is still there when a test
        /// starts.
        /// </summary>
        private readonly HostFixture _host;

        public FeatureTests(HostFixture host) => _host = host;

        /// <summary>
        /// A "T." prefix plus a new GUID gives an event type no earlier test has used, so a rule
        /// made for it matches only the events of the test that made it.
        /// </summary>
        private static string NewType() => "T." + Guid.NewGuid();

        /// <summary>
        /// Reads one alarm as the given user, admin by default, and turns only a 404 into null so
        /// absence can be asserted; any other status, a 403 included, is still parsed as an
        /// AlarmModel.
        /// </summary>
        private async Task<AlarmModel> GetAlarmAsync(Guid id, string user = "admin")
        {
            var response = await (await _host.ClientAsync(user)).GetAsync($"api/Alarms/{id}");
            return response.StatusCode == HttpStatusCode.NotFound ? null : await response.Content.ReadFromJsonAsync<AlarmModel>(Json);
        }

        /// <summary>
        /// Checks how the running host is built: an ILifetimeScope resolving shows Autofac backs
        /// the provider, and the bus already reports Healthy by the time the fixture hands the host
        /// out.
        /// </summary>
        [Fact]
        public void Start_RunsTheHostedServicesOnAutofacWithTheBusUp()
        {
            var services = _host.Factory.Services;
            Assert.NotNull(services.GetService<ILifetimeScope>());
            Assert.Equal("ComponentTesting", services.GetRequiredService<IHostEnvironment>().EnvironmentName);
            var hosted = services.GetServices<IHostedService>().Select(s => s.GetType()).ToList();
            Assert.Contains(typeof(AlarmRuleCacheService), hosted);
            Assert.Contains(typeof(MessageBrokerService), hosted);
            Assert.Contains(typeof(AlarmRepositoryCleaner), hosted);
            Assert.Equal(BusHealthStatus.Healthy, services.GetRequiredService<IBusControl>().CheckHealth().Status);
        }

        /// <summary>
        /// Reads the rule cache straight from the container after the create call; Assert.Single
        /// fails if the rule is missing or listed twice, and its only trigger must carry the new
        /// type, so the cache picked the rule up without a restart.
        /// </summary>
        [Fact]
        public async Task CreateRule_Returns201AndTheCacheLearnsIt()
        {
            var type = NewType();
            var ruleId = await _host.CreateRuleAsync(type);
            var rules = await _host.Factory.Services.GetRequiredService<IAlarmRuleCache>().GetRulesAsync();
            Assert.Equal(type, Assert.Single(rules, r => r.Id == ruleId).EventTriggers.Single().EventTypeId);
        }

        /// <summary>
        /// The rule is made as a Warning so reading it back checks that the given category was
        /// stored; a random id must give 404.
        /// </summary>
        [Fact]
        public async Task ReadRules_ListsAndGetsOne_404WhenUnknown()
        {
            var ruleId = await _host.CreateRuleAsync(NewType(), Contracts.AlarmCategory.Warning);
            var client = await _host.ClientAsync();
            Assert.Contains(await client.GetFromJsonAsync<List<AlarmRuleModel>>("api/AlarmRules", Json), r => r.Id == ruleId);
            var rule = await client.GetFromJsonAsync<AlarmRuleModel>($"api/AlarmRules/{ruleId}", Json);
            Assert.Equal(Contracts.AlarmCategory.Warning, rule.AlarmCategory);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/AlarmRules/{Guid.NewGuid()}")).StatusCode);
        }

        /// <summary>
        /// Sends the same trigger twice to a rule made with one trigger: the first call adds it
        /// (204), the second is refused with 422 because the rule already holds it, and a count of
        /// 2, the original plus the added one, shows the refused call changed nothing.
        /// </summary>
        [Fact]
        public async Task AddEventTrigger_Returns204_422ForATriggerTheRuleHas()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var client = await _host.ClientAsync();
            var body = new { alarmRuled = ruleId, eventTriggers = new[] { new { eventTypeId = NewType(), eventDomainId = "D" } } };
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync("api/AlarmRules/addeventtrigger", body)).StatusCode);
            Assert.Equal(HttpStatusCode.UnprocessableEntity, (await client.PutAsJsonAsync("api/AlarmRules/addeventtrigger", body)).StatusCode);
            Assert.Equal(2, (await client.GetFromJsonAsync<AlarmRuleModel>($"api/AlarmRules/{ruleId}", Json)).EventTriggers.Count());
        }

        /// <summary>
        /// The body names the trigger the rule was created with, so the first removal gives 204 and
        /// leaves no triggers, and repeating it gives 404 because the trigger is already gone.
        /// </summary>
        [Fact]
        public async Task RemoveEventTrigger_Returns204_404ForATriggerTheRuleLacks()
        {
            var type = NewType();
            var ruleId = await _host.CreateRuleAsync(type);
            var client = await _host.ClientAsync();
            var body = new { alarmRuled = ruleId, eventTriggers = new[] { new { eventTypeId = type, eventDomainId = "D" } } };
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync("api/AlarmRules/removeeventtrigger", body)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("api/AlarmRules/removeeventtrigger", body)).StatusCode);
            Assert.Empty((await client.GetFromJsonAsync<AlarmRuleModel>($"api/AlarmRules/{ruleId}", Json)).EventTriggers);
        }

        /// <summary>
        /// The event is posted through the StandIn client and reaches the API over the bus, so the
        /// alarm appears later and is polled for; it takes its name from the event text and its
        /// source from the device id.
        /// </summary>
        [Fact]
        public async Task AmsEventOnTheBus_BecomesAnAlarmOfTheMatchingRule()
        {
            var type = NewType();
            var ruleId = await _host.CreateRuleAsync(type);
            var client = await _host.ClientAsync();
            var ev = new { eventTypeId = type, domainId = "D", text = "Door forced " + type, deviceId = "dev1", deviceDivisionId = "div1" };
            (await StandIn.PostAsJsonAsync("events", ev)).EnsureSuccessStatusCode();
            List<AlarmModel> alarms = null;
            // The list is assigned inside the condition so the last poll is kept; the poll's
            // result isn't asserted, but if it gives up empty FirstOrDefault yields null and
            // IsType fails.
            await EventuallyAsync(async () => (alarms = await ActiveAsync(client, ruleId)).Count > 0);
            var alarm = Assert.IsType<AlarmModel>(alarms.FirstOrDefault());
            Assert.Equal((ev.text, "dev1", Contracts.AlarmStatus.New), (alarm.Name, alarm.SourceId, alarm.AlarmStatus));
            Assert.Equal(type, alarm.AlarmDetails.Single().EventTypeId);
        }

        /// <summary>
        /// The open alarm carries the guid of an event no rule matches, so its listed name, Glass
        /// break, can only come from the events API; the other alarm is closed, and Single shows
        /// the active list drops it.
        /// </summary>
        [Fact]
        public async Task ActiveAlarms_ListsTheOpenOnesWithTheEventTextOfTheEventsApi()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var open = await _host.RaiseAsync(ruleId, eventGuid: await PostUnmatchedEventAsync("Glass break"));
            var closed = await _host.RaiseAsync(ruleId);
            var client = await _host.ClientAsync();
            await PutAsync(client, "close", new { alarmId = closed, resolution = "r" });
            var alarm = Assert.Single(await ActiveAsync(client, ruleId));
            Assert.Equal((open, "Glass break"), (alarm.Id, alarm.Name));
        }

        /// <summary>
        /// Both counters are compared with values read at the start, since earlier tests leave
        /// alarms behind: from, say, (5, 2) a new alarm gives (6, 2) and accepting it gives (5, 3).
        /// </summary>
        [Fact]
        public async Task Counts_FollowNewAndInProgressAlarms()
        {
            var client = await _host.ClientAsync();
            async Task<(int, int)> CountsAsync() => (await client.GetFromJsonAsync<int>("api/Alarms/active_count_new"),
                await client.GetFromJsonAsync<int>("api/Alarms/active_count_inprocess"));
            var (newBefore, inProcessBefore) = await CountsAsync();
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            Assert.Equal((newBefore + 1, inProcessBefore), await CountsAsync());
            await PutAsync(client, "accept", new { alarmId });
            Assert.Equal((newBefore, inProcessBefore + 1), await CountsAsync());
        }

        /// <summary>
        /// The raw-body check needs a line break, a two-space indent, a camelCase name and the
        /// status as a string, so it fails if the host's JSON output settings change even when the
        /// model still deserializes.
        /// </summary>
        [Fact]
        public async Task GetAlarm_ReturnsIt_404WhenUnknown()
        {
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            var alarm = await GetAlarmAsync(alarmId);
            Assert.Equal((alarmId, "dev1", "dev1"), (alarm.Id, alarm.SourceId, alarm.AlarmDetails.Single().EventSourceId));
            Assert.Null(await GetAlarmAsync(Guid.NewGuid()));
            var raw = await (await _host.ClientAsync()).GetStringAsync($"api/Alarms/{alarmId}");
            Assert.Contains("\n  \"alarmStatus\": \"New\"", raw);
        }

        /// <summary>
        /// The accept is done as operator so the list must pick up a user other than the default
        /// admin; AlarmsApi must not be listed.
        /// </summary>
        [Fact]
        public async Task AllUsers_ListsTheUsersWhoChangedAlarms()
        {
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            var client = await _host.ClientAsync("operator");
            await PutAsync(client, "accept", new { alarmId });
            var users = await client.GetFromJsonAsync<List<string>>("api/Alarms/all_users");
            Assert.Contains("operator", users);
            Assert.DoesNotContain("AlarmsApi", users);
        }

        /// <summary>
        /// ClientAsync without a user acts as admin, so accepting moves the alarm to InProgress and
        /// makes admin its owner.
        /// </summary>
        [Fact]
        public async Task Accept_PutsTheAlarmInProgressForTheCaller()
        {
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(await _host.ClientAsync(), "accept", new { alarmId })).StatusCode);
            var alarm = await GetAlarmAsync(alarmId);
            Assert.Equal((Contracts.AlarmStatus.InProgress, "admin"), (alarm.AlarmStatus, alarm.Owner));
        }

        [Fact]
        public async Task Update_ChangesTheGivenFields()
        {
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            var body = new { alarmId, notes = "called guard", alarmPriority = Contracts.AlarmPriority.High, alarmStatus = Contracts.AlarmStatus.OnHold };
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(await _host.ClientAsync(), "update", body)).StatusCode);
            var alarm = await GetAlarmAsync(alarmId);
            Assert.Equal(("called guard", Contracts.AlarmPriority.High, Contracts.AlarmStatus.OnHold, "admin"),
                (alarm.Notes, alarm.AlarmPriority, alarm.AlarmStatus, alarm.LastUpdatedBy));
        }

        /// <summary>
        /// After closing, the alarm endpoint answers 404, yet a repository in a fresh scope still
        /// finds the row, Closed with resolver and resolution set, so closing hides the alarm
        /// without deleting it.
        /// </summary>
        [Fact]
        public async Task Close_ResolvesTheAlarmAndTakesItOutOfTheActiveOnes()
        {
            var alarmId = await _host.RaiseAsync(await _host.CreateRuleAsync(NewType()));
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(await _host.ClientAsync(), "close", new { alarmId, resolution = "false alarm" })).StatusCode);
            Assert.Null(await GetAlarmAsync(alarmId));
            using var scope = _host.Factory.Services.CreateScope();
            var alarm = await scope.ServiceProvider.GetRequiredService<IAlarmRepository>().GetAsync(alarmId);
            Assert.Equal(("Closed", "admin", "false alarm"), (alarm.AlarmStatus.Name, alarm.ResolvedBy, alarm.Resolution));
        }

        /// <summary>
        /// Marks one alarm by id and checks only the other stays active, then marks by cut-off date
        /// and expects an OnBulkAlarmsChanged push carrying that same cut-off to an operator
        /// connection, though admin made the call.
        /// </summary>
        [Fact]
        public async Task MarkDelete_ByIdsAndByDate_TheLatterNotifiesAllClients()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var (first, second) = (await _host.RaiseAsync(ruleId), await _host.RaiseAsync(ruleId));
            var client = await _host.ClientAsync();
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(client, "markdelete", new { alarmIds = new[] { first }, resolution = "r" })).StatusCode);
            Assert.Equal(new[] { second }, (await ActiveAsync(client, ruleId)).Select(a => a.Id));

            await using var connection = await _host.ConnectAsync("operator");
            // TrySetResult tolerates a second push; WaitAsync caps the wait at ten seconds so a
            // missing push fails instead of hanging.
            var bulk = new TaskCompletionSource<BulkAlarmsChangedNotification>();
            connection.On<BulkAlarmsChangedNotification>("OnBulkAlarmsChanged", n => bulk.TrySetResult(n));
            // The cut-off lies a second ahead so both alarms, created moments before, count as
            // older; the body names no rule, only this date.
            var until = DateTimeOffset.UtcNow.AddSeconds(1);
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(client, "markdelete", new { deleteOlderThan = until, resolution = "r" })).StatusCode);
            Assert.Empty(await ActiveAsync(client, ruleId));
            Assert.Equal(until, (await bulk.Task.WaitAsync(TimeSpan.FromSeconds(10))).ChangedUntil);
        }

        /// <summary>
        /// Admin's reset moves only the alarm admin accepted back to New with no owner; the one
        /// operator accepted stays InProgress.
        /// </summary>
        [Fact]
        public async Task Reset_PutsTheCallersInProgressAlarmsBackToNew()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var (mine, theirs) = (await _host.RaiseAsync(ruleId), await _host.RaiseAsync(ruleId));
            await PutAsync(await _host.ClientAsync(), "accept", new { alarmId = mine });
            await PutAsync(await _host.ClientAsync("operator"), "accept", new { alarmId = theirs });
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(await _host.ClientAsync(), "reset", new { username = "admin" })).StatusCode);
            Assert.Equal((Contracts.AlarmStatus.New, null), ((await GetAlarmAsync(mine)).AlarmStatus, (await GetAlarmAsync(mine)).Owner));
            Assert.Equal(Contracts.AlarmStatus.InProgress, (await GetAlarmAsync(theirs)).AlarmStatus);
        }

        /// <summary>
        /// The query by rule id returns this test's single alarm, whose one recorded change is the
        /// accept, New to InProgress by admin; raising the alarm adds no entry of its own.
        /// </summary>
        [Fact]
        public async Task History_ReturnsTheAlarmsWithTheirChanges()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var alarmId = await _host.RaiseAsync(ruleId);
            var client = await _host.ClientAsync();
            await PutAsync(client, "accept", new { alarmId });
            var response = await client.PostAsJsonAsync("api/AlarmHistory/query", new { alarmRuleId = ruleId });
            var alarm = Assert.Single(await response.Content.ReadFromJsonAsync<List<AlarmAuditTrailModel>>(Json));
            var change = Assert.Single(alarm.AlarmHistories);
            Assert.Equal(("admin", "New", "InProgress"), (change.ChangedBy, change.OldValues["AlarmStatus"], change.NewValues["AlarmStatus"]));
        }

        /// <summary>
        /// The admin connection must receive Added on raise and Updated on accept, in that order.
        /// It is disposed by hand, not with await using, because the disconnect is the step under
        /// test: afterwards the alarm admin held goes back to New.
        /// </summary>
        [Fact]
        public async Task Hub_PushesNewAlarms_AndADisconnectResetsTheUsersAlarms()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var connection = await _host.ConnectAsync("admin");
            var notifications = new ConcurrentQueue<AlarmChangeNotification>();
            connection.On<AlarmChangeNotification>("OnAlarmChanged", n => notifications.Enqueue(n));
            var alarmId = await _host.RaiseAsync(ruleId);
            await PutAsync(await _host.ClientAsync(), "accept", new { alarmId });
            // Filtered by id, since changes to other alarms may reach the same connection.
            Assert.True(await EventuallyAsync(() => Task.FromResult(notifications.Count(n => n.AlarmId == alarmId) == 2)));
            Assert.Equal(new[] { AlarmChangeAction.Added, AlarmChangeAction.Updated }, notifications.Where(n => n.AlarmId == alarmId).Select(n => n.Action));

            await connection.DisposeAsync();
            Assert.True(await EventuallyAsync(async () => (await GetAlarmAsync(alarmId)).AlarmStatus == Contracts.AlarmStatus.New));
        }

        /// <summary>
        /// Counts the answers with id AccessManagementSystemAlarmApi the StandIn client reports,
        /// posts to its versions endpoint and waits for the count to grow; answers from earlier
        /// tests stay recorded, hence the comparison with before.
        /// </summary>
        [Fact]
        public async Task VersionCommandOnTheBus_IsAnsweredWithAVersionFact()
        {
            async Task<int> CountAsync() => (await StandIn.GetFromJsonAsync<List<JsonElement>>("versions"))
                .Count(v => v.GetProperty("id").GetString() == "AccessManagementSystemAlarmApi");
            var before = await CountAsync();
            (await StandIn.PostAsync("versions", null)).EnsureSuccessStatusCode();
            Assert.True(await EventuallyAsync(async () => await CountAsync() > before));
        }

        /// <summary>
        /// Ages two alarms of a fresh rule three days by writing to AlarmContext, closes one, then
        /// runs a cleaner of its own with DaysToKeep 1: the closed alarm must disappear while the
        /// equally old active one survives.
        /// </summary>
        [Fact]
        public async Task Cleaner_DeletesOutdatedClosedAlarmsAndKeepsActiveOnes()
        {
            var ruleId = await _host.CreateRuleAsync(NewType());
            var (closed, active) = (await _host.RaiseAsync(ruleId), await _host.RaiseAsync(ruleId));
            var old = DateTimeOffset.UtcNow.AddDays(-3);
            using (var scope = _host.Factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<AlarmContext>();
                foreach (var alarm in context.Alarms.Where(a => a.AlarmRuleId == ruleId).ToList())
                {
                    if (alarm.Id == closed)
                    {
                        alarm.CloseAlarm("admin", "done");
                    }

                    // Entry().Property().CurrentValue writes the timestamps straight into the
                    // tracked entity, bypassing the aggregate's methods; ResolvedOn moves back
                    // only where closing set it, and LastUpdatedOn is cleared so no recent time
                    // remains.
                    context.Entry(alarm).Property(a => a.CreatedOn).CurrentValue = old;
                    context.Entry(alarm).Property(a => a.ResolvedOn).CurrentValue = alarm.ResolvedOn.HasValue ? old : null;
                    context.Entry(alarm).Property(a => a.LastUpdatedOn).CurrentValue = null;
                }

                await context.SaveChangesAsync();
            }

            using var cleanerScope = _host.Factory.Services.CreateScope();
            var cleaner = new AlarmRepositoryCleaner(NullLogger<AlarmRepositoryCleaner>.Instance, new AlarmApiOptions { DaysToKeep = 1, ExpireFrequency = 0 },
                cleanerScope.ServiceProvider.GetRequiredService<IAlarmRepository>());
            await cleaner.StartAsync(default);
            // Each check opens a new scope and so reads through a fresh AlarmContext, not the one
            // that wrote the dates.
            bool Exists(Guid id)
            {
                using var scope = _host.Factory.Services.CreateScope();
                return scope.ServiceProvider.GetRequiredService<AlarmContext>().Alarms.Any(a => a.Id == id);
            }

            Assert.True(await EventuallyAsync(() => Task.FromResult(!Exists(closed))));
            // The active alarm is checked only after the cleaner stops, so it has survived every
            // pass that ran.
            await cleaner.StopAsync(default);
            Assert.True(Exists(active));
        }

        /// <summary>
        /// A plain factory client with no user: the v1 document must be in Swagger 2.0 format, not
        /// OpenAPI 3, and list the alarm and alarm rule routes, and the UI page must load.
        /// </summary>
        [Fact]
        public async Task Swagger_ServesTheVersion2DocumentAndTheUi()
        {
            var client = _host.Factory.CreateClient();
            var document = await client.GetFromJsonAsync<JsonElement>("swagger/v1/swagger.json");
            Assert.Equal("2.0", document.GetProperty("swagger").GetString());
            Assert.True(document.GetProperty("paths").TryGetProperty("/api/Alarms/all_active", out _));
            Assert.True(document.GetProperty("paths").TryGetProperty("/api/AlarmRules", out _));
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("swagger/index.html")).StatusCode);
        }

        /// <summary>
        /// No token gives 401 on alarms, rules and the alarmstream hub's negotiate call; operator
        /// is signed in but gets 403 on rules and history while the alarm count answers 200, so
        /// those two areas need claims operator lacks.
        /// </summary>
        [Fact]
        public async Task Policies_401WithoutAToken_403WithoutTheClaims()
        {
            var anonymous = await _host.ClientAsync(null);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("api/Alarms/active_count_new")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("api/AlarmRules")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsync("alarmstream/negotiate?negotiateVersion=1", null)).StatusCode);
            var operatorClient = await _host.ClientAsync("operator");
            Assert.Equal(HttpStatusCode.Forbidden, (await operatorClient.GetAsync("api/AlarmRules")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await operatorClient.PostAsJsonAsync("api/AlarmHistory/query", new { })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await operatorClient.GetAsync("api/Alarms/active_count_new")).StatusCode);
        }

    }
}
