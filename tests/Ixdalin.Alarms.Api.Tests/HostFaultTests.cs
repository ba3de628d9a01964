/*
 * Checks the guarantees the features rest on, through the same shared host: a replayed request id
 * is answered without running again, alarm reads and hub pushes keep to the caller's categories
 * and divisions, a stale row version makes the second of two saves fail with 409 whose JSON leaves
 * out the exception, and listed alarm names come from the events API.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Contracts;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xunit;
using static Ixdalin.Alarms.Api.Tests.HostFixture;

namespace Ixdalin.Alarms.Api.Tests
{
    /// <summary>
    /// What the features rest on, through the host: idempotency, visibility, concurrency and masking.
    /// </summary>
    [Collection(HostCollection.Name)]
    public class HostFaultTests
    {
        private readonly HostFixture _host;

        public HostFaultTests(HostFixture host) => _host = host;

        /// <summary>
        /// Rules default to Threat, the category operator is shown in the visibility test; the
        /// fresh type keeps other tests' events off them.
        /// </summary>
        private Task<Guid> NewRuleAsync(Contracts.AlarmCategory category = Contracts.AlarmCategory.Threat) =>
            _host.CreateRuleAsync("T." + Guid.NewGuid(), category);

        /// <summary>
        /// Only 200 counts as seen, so a 403 and a 404 both mean hidden.
        /// </summary>
        private async Task<bool> SeesAsync(string user, Guid alarmId) =>
            (await (await _host.ClientAsync(user)).GetAsync($"api/Alarms/{alarmId}")).StatusCode == HttpStatusCode.OK;

        /// <summary>
        /// The replayed accept carries the first request id and gets 204, yet the alarm stays New
        /// after the reset, so the repeat was answered without the accept running again.
        /// </summary>
        [Fact]
        public async Task Idempotency_ARepeatedRequestIdIsNotRunAgain()
        {
            var ruleId = await NewRuleAsync();
            var alarmId = await _host.RaiseAsync(ruleId);
            var client = await _host.ClientAsync();
            var requestId = Guid.NewGuid();
            await PutAsync(client, "accept", new { alarmId }, requestId);
            await PutAsync(client, "reset", new { username = "admin" });
            Assert.Equal(HttpStatusCode.NoContent, (await PutAsync(client, "accept", new { alarmId }, requestId)).StatusCode);
            Assert.Equal(Contracts.AlarmStatus.New, (await ActiveAsync(client, ruleId)).Single().AlarmStatus);
        }

        /// <summary>
        /// Operator should see only Threat alarms in div1 or with no division. Waiting for the last
        /// raised alarm's push and then comparing the whole queue with noDivision then visible
        /// shows the Warning and div2 alarms were never pushed, given pushes arrive in raise order;
        /// admin still sees the hidden ones.
        /// </summary>
        [Fact]
        public async Task Visibility_QueriesAndNotificationsKeepToTheUsersCategoriesAndDivisions()
        {
            var (threat, warning) = (await NewRuleAsync(), await NewRuleAsync(Contracts.AlarmCategory.Warning));
            await using var connection = await _host.ConnectAsync("operator");
            var notified = new ConcurrentQueue<Guid>();
            connection.On<AlarmChangeNotification>("OnAlarmChanged", n => notified.Enqueue(n.AlarmId));

            var warningAlarm = await _host.RaiseAsync(warning, "div1");
            var otherDivision = await _host.RaiseAsync(threat, "div2");
            var noDivision = await _host.RaiseAsync(threat, null);
            var visible = await _host.RaiseAsync(threat, "div1");

            Assert.True(await EventuallyAsync(() => Task.FromResult(notified.Contains(visible))));
            Assert.Equal(new[] { noDivision, visible }, notified);
            Assert.Equal(new[] { false, false, true, true }, await Task.WhenAll(new[] { warningAlarm, otherDivision, noDivision, visible }.Select(a => SeesAsync("operator", a))));
            Assert.True(await SeesAsync("admin", warningAlarm) && await SeesAsync("admin", otherDivision));
        }

        /// <summary>
        /// Two scopes load the alarm with the same row version and save one after the other: the
        /// first save changes the version, so the second fails with 409. The error is then
        /// serialized with the host's MVC Newtonsoft settings to check the code is written and no
        /// stack trace is.
        /// </summary>
        [Fact]
        public async Task RowVersion_TheSecondOfTwoConcurrentChangesFailsWith409()
        {
            var alarmId = await _host.RaiseAsync(await NewRuleAsync());
            using var first = _host.Factory.Services.CreateScope();
            using var second = _host.Factory.Services.CreateScope();
            var repositories = new[] { first, second }.Select(s => s.ServiceProvider.GetRequiredService<IAlarmRepository>()).ToList();
            var alarms = await Task.WhenAll(repositories.Select(r => r.GetAsync(alarmId)));
            var results = new List<SaveEntitiesResult>();
            for (var i = 0; i < 2; i++)
            {
                alarms[i].AcceptAlarm("user" + i);
                await repositories[i].UpdateAsync(alarms[i], alarms[i].RowVersion);
                results.Add(await repositories[i].UnitOfWork.SaveEntitiesAsync());
            }

            Assert.True(results[0].Successful);
            Assert.Equal((false, 409), (results[1].Successful, results[1].Error.Code));
            var settings = _host.Factory.Services.GetRequiredService<IOptions<MvcNewtonsoftJsonOptions>>().Value.SerializerSettings;
            var body = JsonConvert.SerializeObject(ApiResponse.Failed(results[1].Error.Code, results[1].Error.Exception), settings);
            Assert.Contains("\"code\": 409", body);
            Assert.DoesNotContain("StackTrace", body);
        }

        /// <summary>
        /// The known alarm's event was posted to the events API as Tamper; renaming the alarm
        /// leaves its listed name unchanged, as the name still comes from that API. The other guid
        /// is unknown there, so that alarm keeps the name it was stored with, Alarm plus the rule
        /// id.
        /// </summary>
        [Fact]
        public async Task Masker_NamesComeFromTheEventsApiEvenAfterARename_UnknownEventsKeepTheirName()
        {
            var ruleId = await NewRuleAsync();
            var known = await _host.RaiseAsync(ruleId, eventGuid: await PostUnmatchedEventAsync("Tamper"));
            var unknown = await _host.RaiseAsync(ruleId, eventGuid: Guid.NewGuid());
            var client = await _host.ClientAsync();
            var rename = new { alarmId = known, name = "Renamed", alarmPriority = Contracts.AlarmPriority.Normal, alarmStatus = Contracts.AlarmStatus.New };
            await PutAsync(client, "update", rename);
            var names = (await ActiveAsync(client, ruleId)).ToDictionary(a => a.Id, a => a.Name);
            Assert.Equal(("Tamper", "Alarm " + ruleId), (names[known], names[unknown]));
        }

        /// <summary>
        /// An alarm raised without details must still be listed beside one that has them; comparing
        /// sets makes the check order-free.
        /// </summary>
        [Fact]
        public async Task Masker_AnAlarmWithoutDetailsIsListedBesideAlarmsWithDetails()
        {
            var ruleId = await NewRuleAsync();
            var withDetails = await _host.RaiseAsync(ruleId);
            var withoutDetails = await _host.RaiseAsync(ruleId, withDetails: false);
            var listed = (await ActiveAsync(await _host.ClientAsync(), ruleId)).Select(a => a.Id).ToHashSet();
            Assert.Equal(new[] { withDetails, withoutDetails }.ToHashSet(), listed);
        }
    }
}
