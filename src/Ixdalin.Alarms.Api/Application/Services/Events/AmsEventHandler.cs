/*
 * Turns incoming AMS events into alarms. GetApplicableRulesAsync scans the cached alarm rules and
 * pairs each rule with the first of its triggers that matches the event. For every pair,
 * HandleEventAsync sends a CreateAlarmCommand through the mediator, taking the priority from the
 * trigger's override or else the rule's default. GetSourcesOfAlarm collects the device and, for IP
 * area alarms, the area and input point as sources. GetDetails turns each source that has an id
 * into one alarm detail. A failed create throws and stops processing of the remaining rules.
 */
namespace Ixdalin.Alarms.Api.Application.Services.Events
{
    using AutoMapper;
    using Ixdalin.Alarms.Api.Application.Commands;
    using Ixdalin.Alarms.Api.Models;
    using Ixdalin.Alarms.Api.Services;
    using Ixdalin.Alarms.Contracts;
    using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using MediatR;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AlarmEventTrigger = Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate.AlarmEventTrigger;
    using AlarmRule = Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate.AlarmRule;

    /// <inheritdoc />
    public class AmsEventHandler : IEventHandler
    {
        private readonly ILogger<AmsEventHandler> _logger;
        private readonly IAlarmRuleCache _ruleCache;
        private readonly IMediator _mediator;
        private readonly IMapper _mapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="AmsEventHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="ruleCache">The rule cache.</param>
        /// <param name="mediator">The Mediator.</param>
        /// <param name="mapper">The mapper.</param>
        public AmsEventHandler(ILogger<AmsEventHandler> logger, IAlarmRuleCache ruleCache, IMediator mediator, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _ruleCache = ruleCache ?? throw new ArgumentNullException(nameof(ruleCache));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc />
        public async Task HandleEventAsync(AmsEvent amsEvent)
        {
            if (amsEvent == null)
            {
                throw new ArgumentNullException(nameof(amsEvent));
            }

            var triggeredRules = await GetApplicableRulesAsync(amsEvent);
            if (triggeredRules.Count == 0)
            {
                // An event that matches no rule is dropped silently; no alarm or log entry is
                // produced.
                return;
            }

            foreach (var triggeredRule in triggeredRules)
            {
                // The timestamp is taken per rule and formatted with the current culture.
                var notes = $"Created automatically {DateTime.UtcNow} UTC from rule '{triggeredRule.AlarmRule.Name}'";
                // A non-null trigger PriorityOverride wins over the rule's DefaultPriority. The
                // chosen value is then mapped to the API AlarmPriority.
                var priority = _mapper.Map<AlarmPriority>(triggeredRule.EventTrigger.PriorityOverride ?? triggeredRule.AlarmRule.DefaultPriority);
                // The sources depend only on the event, so every triggered rule gets the same
                // source list.
                var sources = GetSourcesOfAlarm(amsEvent);

                var createCommand = new CreateAlarmCommand(
                    triggeredRule.AlarmRule.Id,
                    amsEvent.Text,
                    null,
                    triggeredRule.AlarmRule.Instructions,
                    notes,
                    amsEvent.DeviceId,
                    amsEvent.DeviceDivisionId,
                    GetDetails(amsEvent, sources),
                    priority,
                    "AlarmsApi");

                // The command is sent through the mediator, so its handler does the creation.
                var result = await _mediator.Send(createCommand);
                if (!result.Successful)
                {
                    // Throwing here leaves later rules unprocessed, while commands already sent
                    // for earlier rules are not undone here.
                    throw result.Error.Exception;
                }
            }
        }

        /// <summary>
        /// This is a lazy iterator: sources that are null or have an empty SourceId produce no
        /// detail. Every detail repeats the same event fields and differs only in source id and
        /// name.
        /// </summary>
        private IEnumerable<AlarmDetailModel> GetDetails(AmsEvent ev, IEnumerable<SourceEntity> sources)
        {
            foreach (var source in sources.Where(x => x != null && !string.IsNullOrEmpty(x.SourceId)))
            {
                yield return new AlarmDetailModel
                {
                    EventSourceId = source.SourceId ?? string.Empty,
                    EventSourceName = source.SourceName ?? string.Empty,
                    EventGuid = ev.EventGuid,
                    EventExternId = null,
                    EventTimestamp = ev.CreationTime,
                    EventTypeId = ev.EventTypeId,
                    EventName = ev.Text,
                    EventDomainId = ev.DomainId,
                };
            }
        }

        /// <summary>
        /// Each rule yields at most one TriggeredRule, and rules without triggers are skipped.
        /// </summary>
        private async Task<IReadOnlyList<TriggeredRule>> GetApplicableRulesAsync(AmsEvent ev)
        {
            var rules = await _ruleCache.GetRulesAsync();
            var triggeredRules = new List<TriggeredRule>();

            foreach (var alarmRule in rules)
            {
                if (alarmRule.EventTriggers.Count == 0)
                {
                    continue;
                }

                foreach (var trigger in alarmRule.EventTriggers)
                {
                    // Skip trigger if it filters on event sources and the event's device is not among them
                    if (!string.IsNullOrEmpty(ev.DeviceId) && trigger.EventSourceIds.Count > 0 && !trigger.EventSourceIds.Contains(ev.DeviceId))
                    {
                        continue;
                    }

                    // Event type and domain must both equal the trigger's values exactly, using
                    // case-sensitive string equality.
                    if (trigger.EventTypeId != ev.EventTypeId)
                    {
                        continue;
                    }

                    if (trigger.EventDomainId != ev.DomainId)
                    {
                        continue;
                    }

                    triggeredRules.Add(new TriggeredRule(alarmRule, trigger));
                    // Stops at the first matching trigger so one event does not create duplicate
                    // alarms from a single rule.
                    break;
                }
            }

            return triggeredRules;
        }

        private static IEnumerable<SourceEntity> GetSourcesOfAlarm(AmsEvent ev)
        {
            var sourcesOfAlarm = new List<SourceEntity>();

            if (!string.IsNullOrEmpty(ev.DeviceId))
            {
                sourcesOfAlarm.Add(new SourceEntity(ev.DeviceId, ev.DeviceName, ev.DeviceDivisionId));
            }

            // Only events with DomainId "IP" whose EventTypeId begins with "AREA.ALARM." add area
            // and point sources.
            if (ev.DomainId == "IP" && ev.EventTypeId.StartsWith("AREA.ALARM."))
            {
                // Area Intrusion event has not device info, but as an area id and it has separate properties for input device
                if (!string.IsNullOrEmpty(ev.AreaId))
                {
                    sourcesOfAlarm.Add(new SourceEntity(ev.AreaId, ev.AreaName, ev.AreaDivisionId));
                }

                if (ev.Properties.TryGetValue("PointName", out var pointName))
                {
                    // When PointId or PointDivisionId is missing, the value of the last source
                    // added is used instead: the area if present, else the device. If there is
                    // neither, the id is null and GetDetails later drops the point.
                    var pointId = ev.Properties.TryGetValue("PointId", out var propertyValue) ? propertyValue : sourcesOfAlarm.LastOrDefault()?.SourceId;
                    var pointDivisionId = ev.Properties.TryGetValue("PointDivisionId", out var propertyValueDivision) ? propertyValueDivision : sourcesOfAlarm.LastOrDefault()?.SourceDivisionId;
                    sourcesOfAlarm.Add(new SourceEntity(pointId, pointName, pointDivisionId));
                }
            }

            return sourcesOfAlarm;
        }

        /// <summary>
        /// Internal class to store the relevant source properties.
        /// </summary>
        private class SourceEntity
        {
            /// <summary>
            /// Holds one source's id, name and division; any of them may be null.
            /// </summary>
            public SourceEntity(string sourceId, string sourceName, string sourceDivisionId)
            {
                SourceId = sourceId;
                SourceName = sourceName;
                SourceDivisionId = sourceDivisionId;
            }

            public string SourceId { get; }
            public string SourceName { get; }
            public string SourceDivisionId { get; }
        }

        /// <summary>
        /// Internal class to store the rule/trigger pair.
        /// </summary>
        private class TriggeredRule
        {
            /// <summary>
            /// Both the rule and the trigger must be non-null, so HandleEventAsync can read from
            /// them without null checks.
            /// </summary>
            public TriggeredRule(AlarmRule alarmRule, AlarmEventTrigger eventTrigger)
            {
                AlarmRule = alarmRule ?? throw new ArgumentNullException(nameof(alarmRule));
                EventTrigger = eventTrigger ?? throw new ArgumentNullException(nameof(eventTrigger));
            }

            public AlarmRule AlarmRule { get; }
            public AlarmEventTrigger EventTrigger { get; }
        }
    }
}
