/*
 * Tests that run without the host: command validators, event-to-alarm matching in AmsEventHandler,
 * and state changes of the Alarm aggregate. The handler runs with a real AutoMapper profile, a
 * list-backed rule cache and a mediator that records the commands it is sent, so each test checks
 * exactly which CreateAlarmCommands come out. The Alarm tests check status, owner, resolution
 * fields, the history entries of changed fields, and the domain events raised after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Application.Services.Events;
using Ixdalin.Alarms.Api.Application.Validators;
using Ixdalin.Alarms.Api.Infrastructure.AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Api.Services;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Ixdalin.Alarms.Domain.Events;
using Ixdalin.MessageBroker.Contracts.Payloads;
using MediatR;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Ixdalin.Alarms.Api.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// One random, non-empty Guid per test run, shared by every row that needs a valid id.
        /// </summary>
        private static readonly Guid Id = Guid.NewGuid();

        /// <summary>
        /// Each row holds a validator, a command and the expected validity. The expected results:
        /// an empty accept id fails, close needs a Resolution, UpdateAlarmCommand may not set
        /// Closed but may set OnHold, an empty reset argument fails, MarkDelete needs a Resolution
        /// plus either ids or a DeleteOlderThan cutoff, 101 ids is too many, and a rule needs at
        /// least one trigger with both type and domain.
        /// </summary>
        public static TheoryData<IValidator, object, bool> Commands => new TheoryData<IValidator, object, bool>
        {
            { new AcceptAlarmCommandValidator(), new AcceptAlarmCommand(Guid.Empty), false },
            { new AcceptAlarmCommandValidator(), new AcceptAlarmCommand(Id), true },
            { new CloseAlarmCommandValidator(), new CloseAlarmCommand { AlarmId = Id }, false },
            { new CloseAlarmCommandValidator(), new CloseAlarmCommand { AlarmId = Id, Resolution = "r" }, true },
            { new UpdateAlarmCommandValidator(), new UpdateAlarmCommand { AlarmId = Id, AlarmStatus = Contracts.AlarmStatus.Closed }, false },
            { new UpdateAlarmCommandValidator(), new UpdateAlarmCommand { AlarmId = Id, AlarmStatus = Contracts.AlarmStatus.OnHold }, true },
            { new ResetAlarmCommandValidator(), new ResetAlarmCommand(""), false },
            { new MarkDeleteAlarmCommandValidator(), new MarkDeleteAlarmCommand { Resolution = "r" }, false },
            { new MarkDeleteAlarmCommandValidator(), new MarkDeleteAlarmCommand { AlarmIds = new List<Guid> { Id } }, false },
            { new MarkDeleteAlarmCommandValidator(), new MarkDeleteAlarmCommand { DeleteOlderThan = DateTimeOffset.UtcNow, Resolution = "r" }, true },
            { new MarkDeleteAlarmCommandValidator(), new MarkDeleteAlarmCommand { AlarmIds = Enumerable.Range(0, 101).Select(_ => Guid.NewGuid()).ToList(), Resolution = "r" }, false },
            { new CreateAlarmRuleValidator(), new CreateAlarmRuleCommand { EventTriggers = new List<AlarmEventTriggerModel>() }, false },
            { new CreateAlarmRuleValidator(), new CreateAlarmRuleCommand { EventTriggers = new List<AlarmEventTriggerModel> { new AlarmEventTriggerModel { EventTypeId = "X" } } }, false },
            { new CreateAlarmRuleValidator(), new CreateAlarmRuleCommand { EventTriggers = new List<AlarmEventTriggerModel> { new AlarmEventTriggerModel { EventTypeId = "X", EventDomainId = "D" } } }, true },
            { new CreateAlarmCommandValidator(), NewCreateCommand(new AlarmDetailModel { EventSourceId = "" }), false },
            { new CreateAlarmCommandValidator(), NewCreateCommand(new AlarmDetailModel { EventSourceId = "dev1" }), true },
        };

        /// <summary>
        /// Everything but the detail is fixed and valid, so only the detail's EventSourceId decides
        /// the result.
        /// </summary>
        private static CreateAlarmCommand NewCreateCommand(AlarmDetailModel detail) =>
            new CreateAlarmCommand(Id, "n", null, null, null, "dev1", null, new[] { detail }, Contracts.AlarmPriority.Low, "u");

        [Theory]
        [MemberData(nameof(Commands))]
        public void Validator_JudgesTheCommand(IValidator validator, object command, bool valid)
        {
            // Wrapping the command in a ValidationContext<object> lets the non-generic IValidator
            // check any command type.
            Assert.Equal(valid, validator.Validate(new ValidationContext<object>(command)).IsValid);
        }
    }

    public class AmsEventHandlerTests
    {
        /// <summary>
        /// The handler under test reads rules from _rules and sends its commands to _mediator, so
        /// each test fills the one and inspects the other.
        /// </summary>
        private readonly Sender _mediator = new Sender();
        private readonly RuleCache _rules = new RuleCache();
        private readonly AmsEventHandler _handler;

        public AmsEventHandlerTests()
        {
            // The real profile is used, so the event-to-command mapping is tested along with the
            // matching.
            var mapper = new MapperConfiguration(c => c.AddProfile<AlarmsProfile>()).CreateMapper();
            _handler = new AmsEventHandler(NullLogger<AmsEventHandler>.Instance, _rules, _mediator, mapper);
        }

        /// <summary>
        /// "Call the guard" is the instruction text that the priority test later expects in
        /// command.Instructions.
        /// </summary>
        private static AlarmRule Rule(params AlarmEventTrigger[] triggers) =>
            new AlarmRule("Rule", null, "Call the guard", AlarmCategory.Threat, null, AlarmPriority.Normal, triggers);

        /// <summary>
        /// With no sources given, EventSourceIds is an empty list.
        /// </summary>
        private static AlarmEventTrigger Trigger(string type = "X", params string[] sources) =>
            new AlarmEventTrigger { EventTypeId = type, EventDomainId = "D", EventSourceIds = sources.ToList() };

        /// <summary>
        /// Each event gets a fresh EventGuid; Text becomes the alarm name in the commands the tests
        /// check.
        /// </summary>
        private static AmsEvent Event(string type = "X", string domain = "D", string device = "dev1") => new AmsEvent
        {
            EventGuid = Guid.NewGuid(), EventTypeId = type, DomainId = domain, DeviceId = device, DeviceName = "Door", DeviceDivisionId = "div1", Text = "Door forced"
        };

        [Theory]
        [InlineData("X", "D", "dev1", 1)]
        [InlineData("Y", "D", "dev1", 0)]
        [InlineData("X", "E", "dev1", 0)]
        [InlineData("X", "D", "dev2", 0)]
        public async Task Matching_NeedsTheTypeTheDomainAndOneOfTheSources(string type, string domain, string device, int alarms)
        {
            // The trigger needs type X, domain D and source dev1 or dev3, so of the four rows only
            // the first raises an alarm; dev2 misses the source list.
            _rules.Add(Rule(Trigger("X", "dev1", "dev3")));
            await _handler.HandleEventAsync(Event(type, domain, device));
            Assert.Equal(alarms, _mediator.Sent.Count);
        }

        [Fact]
        public async Task Matching_RaisesOneAlarmPerRule_WithTheFirstMatchingTriggersPriority()
        {
            // The first rule's first trigger has a High override and matches dev1, and its second
            // trigger has no sources.
            var first = Rule(Trigger("X", "dev1") , Trigger("X"));
            first.EventTriggers[0].PriorityOverride = AlarmPriority.High;
            var second = Rule(Trigger("X"));
            // The test expects one command for each matching rule, in cache order; the type-Y rule
            // matches nothing, and the source-less trigger of the second rule matches dev1.
            _rules.AddRange(new[] { first, second, Rule(Trigger("Y")) });
            var ev = Event();
            await _handler.HandleEventAsync(ev);

            Assert.Equal(new[] { first.Id, second.Id }, _mediator.Sent.Select(c => c.AlarmRuleId));
            var command = _mediator.Sent[0];
            Assert.Equal((Contracts.AlarmPriority.High, "Door forced", "dev1", "div1", "Call the guard"),
                (command.AlarmPriority, command.Name, command.SourceId, command.DivisionId, command.Instructions));
            var detail = Assert.Single(command.AlarmDetails);
            Assert.Equal((ev.EventGuid, "dev1", "Door", "X", "D"), (detail.EventGuid, detail.EventSourceId, detail.EventSourceName, detail.EventTypeId, detail.EventDomainId));
            // The second rule's trigger has no override, so its alarm keeps the rule's Normal
            // priority.
            Assert.Equal(Contracts.AlarmPriority.Normal, _mediator.Sent[1].AlarmPriority);
        }

        [Fact]
        public async Task AreaEvent_WithAPointNameButNoSourceIds_StillRaisesTheAlarm()
        {
            // A trigger with an empty source list, and an event with a null device and only a
            // PointName property.
            _rules.Add(Rule(new AlarmEventTrigger { EventTypeId = "AREA.ALARM.INTRUSION", EventDomainId = "IP", EventSourceIds = new List<string>() }));
            var ev = Event("AREA.ALARM.INTRUSION", "IP", null);
            ev.Properties["PointName"] = "Window 3";
            await _handler.HandleEventAsync(ev);
            // The test expects exactly one command and no alarm details.
            Assert.Empty(Assert.Single(_mediator.Sent).AlarmDetails);
        }

        /// <summary>
        /// Only GetRulesAsync is meant to be called; every other member throws, so any other call
        /// fails the test.
        /// </summary>
        private class RuleCache : List<AlarmRule>, IAlarmRuleCache
        {
            /// <summary>
            /// Returns the list itself, so rules added after the handler was built are still seen.
            /// </summary>
            public Task<IReadOnlyList<AlarmRule>> GetRulesAsync() => Task.FromResult<IReadOnlyList<AlarmRule>>(this);
            public Task AddAsync(AlarmRule rule) => throw new NotSupportedException();
            public Task UpdateAsync(AlarmRule rule) => throw new NotSupportedException();
            public Task RemoveAsync(Guid ruleId) => throw new NotSupportedException();
            public Task LoadAsync() => throw new NotSupportedException();
            public Task ClearAsync() => throw new NotSupportedException();
        }

        private class Sender : IMediator
        {
            public List<CreateAlarmCommand> Sent { get; } = new List<CreateAlarmCommand>();

            public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default)
            {
                // The cast throws for any request that is not a CreateAlarmCommand, and the reply
                // works only when TResponse is the type of ApiResponse.Success.
                Sent.Add((CreateAlarmCommand)request);
                return Task.FromResult((TResponse)(object)ApiResponse.Success);
            }

            public Task<object> Send(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task Publish(object notification, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default) where TNotification : INotification => throw new NotSupportedException();
        }
    }

    public class AlarmTests
    {
        /// <summary>
        /// A new alarm has status New and no owner; that is the starting state the tests below
        /// compare against.
        /// </summary>
        private static Alarm NewAlarm() =>
            new Alarm(Guid.NewGuid(), AlarmCategory.Critical, "Fire", null, null, null, "dev1", "div1", null, AlarmPriority.Normal, "AlarmsApi");

        [Fact]
        public void AcceptAndReset_RecordOnlyTheChangedFields()
        {
            var alarm = NewAlarm();
            alarm.AcceptAlarm("anna");
            // Accepting again changes nothing, so it adds no history entry, though the test still
            // expects an AlarmUpdated event for it.
            alarm.AcceptAlarm("anna");
            alarm.ChangeAlarmStatusToNew("anna");

            Assert.Equal((AlarmStatus.New, null, "anna"), (alarm.AlarmStatus, alarm.Owner, alarm.LastUpdatedBy));
            Assert.Equal(2, alarm.AlarmHistories.Count);
            var accepted = alarm.AlarmHistories[0];
            Assert.Equal(new[] { "AlarmStatus", "Owner" }, accepted.NewValues.Keys.OrderBy(k => k));
            Assert.Equal(("New", "InProgress", null, "anna"), (accepted.OldValues["AlarmStatus"], accepted.NewValues["AlarmStatus"], accepted.OldValues["Owner"], accepted.NewValues["Owner"]));
            Assert.Equal(("InProgress", "New"), (alarm.AlarmHistories[1].OldValues["AlarmStatus"], alarm.AlarmHistories[1].NewValues["AlarmStatus"]));
            // One AlarmAdded from the constructor, then one AlarmUpdated for each of the three
            // calls.
            Assert.Equal(new[] { typeof(AlarmAdded), typeof(AlarmUpdated), typeof(AlarmUpdated), typeof(AlarmUpdated) }, alarm.DomainEvents.Select(e => e.GetType()));
        }

        [Fact]
        public void UpdateToClosed_KeepsTheTextsLeftOutAndResolvesTheAlarm()
        {
            var alarm = NewAlarm();
            // Null arguments leave the fields as they were; closing also fills ResolvedBy,
            // ResolvedOn and Resolution, and the single history entry lists only the changed
            // fields.
            alarm.UpdateAlarm(null, "smoke in hall", null, null, null, AlarmStatus.Closed, "extinguished", "ben");

            Assert.Equal(("Fire", "smoke in hall", AlarmPriority.Normal), (alarm.Name, alarm.Description, alarm.AlarmPriority));
            Assert.Equal((AlarmStatus.Closed, "ben", "extinguished"), (alarm.AlarmStatus, alarm.ResolvedBy, alarm.Resolution));
            Assert.NotNull(alarm.ResolvedOn);
            Assert.IsType<AlarmResolved>(alarm.DomainEvents.Last());
            Assert.Equal(new[] { "AlarmStatus", "Description", "Resolution", "ResolvedBy", "ResolvedOn" }, alarm.AlarmHistories.Single().NewValues.Keys.OrderBy(k => k));

            var resolvedOn = alarm.ResolvedOn;
            // A second update of a closed alarm keeps the first resolution, its time and who
            // resolved it, changes only Notes, and raises AlarmUpdated instead of AlarmResolved.
            alarm.UpdateAlarm(null, null, null, "locksmith billed", null, AlarmStatus.Closed, null, "carl");
            Assert.Equal((resolvedOn, "ben", "extinguished", "locksmith billed"), (alarm.ResolvedOn, alarm.ResolvedBy, alarm.Resolution, alarm.Notes));
            Assert.IsType<AlarmUpdated>(alarm.DomainEvents.Last());
        }

        [Fact]
        public void CloseAndMarkDelete_ResolveWithTheirStatusAndEvent()
        {
            var closed = NewAlarm();
            // Closing gives status Closed and an AlarmResolved event, while marking for deletion
            // gives Deleted, AlarmRemoved and a single history entry whose ChangedBy is the
            // caller.
            closed.CloseAlarm("ben", "done");
            var deleted = NewAlarm();
            deleted.MarkDeleteAlarm("ben", "purged");

            Assert.Equal((AlarmStatus.Closed, "done"), (closed.AlarmStatus, closed.Resolution));
            Assert.IsType<AlarmResolved>(closed.DomainEvents.Last());
            Assert.Equal((AlarmStatus.Deleted, "purged", "ben"), (deleted.AlarmStatus, deleted.Resolution, deleted.AlarmHistories.Single().ChangedBy));
            Assert.IsType<AlarmRemoved>(deleted.DomainEvents.Last());
        }
    }
}
