using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;
using MassTransit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services
{
    /// <summary>
    /// Overwrites alarm names and detail event names with event texts from the events service.
    /// Alarms are matched by the EventGuid of their first detail.
    /// </summary>
    public class AlarmMasker : IAlarmMasker
    {
        private readonly IRequestClient<IEventsRequest> _requestClient;
        private readonly IRequestClient<IEventsByAceEventNoRequest> _legacyRequestClient;
        private readonly IUserService _userService;
        private readonly ILogger<AlarmMasker> _logger;

        public AlarmMasker(ILogger<AlarmMasker> logger, IRequestClient<IEventsRequest> requestClient, IRequestClient<IEventsByAceEventNoRequest> legacyRequestClient, IUserService userService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _legacyRequestClient = legacyRequestClient ?? throw new ArgumentNullException(nameof(legacyRequestClient));
        }

        public async Task<Alarm> MaskAlarmAsync(Alarm alarm)
        {
            if (alarm == null)
                throw new ArgumentNullException(nameof(alarm));

            var result = await MaskAlarmsAsync(new[] { alarm });
            // Returns the same instance that was passed in, now renamed.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Works in place and returns the same list. Null throws; an empty list makes no requests.
        /// </summary>
        public async Task<IList<Alarm>> MaskAlarmsAsync(IList<Alarm> alarms)
        {
            if (alarms == null)
            {
                throw new ArgumentNullException(nameof(alarms));
            }

            var skip = 0;
            // Events are requested in batches of 100 alarms. For example, 250 alarms give batches
            // of 100, 100 and 50.
            var take = 100;

            while (skip < alarms.Count)
            {
                var alarmsToProcess = alarms.Skip(skip).Take(take).ToList();
                var eventGuids = new HashSet<Guid>();

                foreach (var alarm in alarmsToProcess)
                {
                    // Alarms without details are not looked up and keep their current name.
                    if (alarm.AlarmDetails is null || alarm.AlarmDetails.Count == 0)
                        continue;

                    var first = alarm.AlarmDetails.FirstOrDefault();
                    if (first != null)
                        eventGuids.Add(first.EventGuid);
                }

                if (eventGuids.Count != 0)
                {
                    try
                    {
                        // alarmsToGo is built from the whole list, not just the current batch. The
                        // guid lookup removes the guids it matched, and the rest are retried by
                        // extern id.
                        var alarmsToGo = alarms.Where(x => x.AlarmDetails?.Count > 0).Select(x => x.AlarmDetails.First().EventGuid).ToHashSet();
                        await FetchEventsByGuidAsync(alarmsToProcess, eventGuids, alarmsToGo);
                        if (alarmsToGo.Count > 0)
                        {
                            await FetchEventsByExternIdAsync(alarms, alarmsToGo);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogWarning(e, "Failed to fetch alarm titles from events API");
                        // Rethrown, so a failed batch aborts masking. Alarms in earlier batches
                        // stay renamed.
                        throw;
                    }
                }

                skip = skip + take;
            }

            return alarms;
        }

        private async Task FetchEventsByExternIdAsync(IEnumerable<Alarm> alarmsToProcess,
            HashSet<Guid> alarmsToGo)
        {
            // An extern id of "0" means there is no legacy id. A non-numeric extern id makes
            // long.Parse throw a FormatException, which reaches the caller.
            var alarmsWithExternId = alarmsToProcess
                .Where(x => x.AlarmDetails?.Count > 0 && x.AlarmDetails.First().EventExternId != "0").ToList();
       
            var keys = alarmsWithExternId
                    .Where(x => alarmsToGo.Contains(x.AlarmDetails.First().EventGuid))
                    .Select(x => x.AlarmDetails.First().EventExternId)
                    .Where(x => x != null)
                    .Select(x => long.Parse(x)).Where(x => x != 0)
                    .ToList();

            if (keys.Count > 0)
            {
                // The page size is one more than the key count, so 100 keys request a page of 101.
                var request = new LegacyEventsRequest
                {
                    AceEventNos = new List<long>(keys),
                    UserContext = _userService.UserContext,
                    PagingRequest = new PagingRequest(null, keys.Count + 1)
                };

                var queryResponse =
                    await _legacyRequestClient.GetResponse<IEventsResponse>(request);

                HandleQueryResponse(alarmsToProcess, alarmsToGo, queryResponse);
            }
        }

        private async Task FetchEventsByGuidAsync(IEnumerable<Alarm> alarmsToProcess, HashSet<Guid> eventGuids, HashSet<Guid> alarmsToGo)
        {
            // Same page sizing as the legacy request: 100 guids request a page of 101.
            var request = new EventsRequest
            {
                EventGuids = eventGuids.ToList(),
                UserContext = _userService.UserContext,
                PagingRequest = new PagingRequest(null, eventGuids.Count + 1)
            };

            var queryResponse =
                await _requestClient.GetResponse<IEventsResponse>(request);

            HandleQueryResponse(alarmsToProcess, alarmsToGo, queryResponse);
        }

        private static void HandleQueryResponse(IEnumerable<Alarm> alarmsToProcess, HashSet<Guid> alarmsToGo, Response<IEventsResponse> queryResponse)
        {
            // ToDictionary throws if the response holds the same EventGuid twice.
            var eventsDict = queryResponse.Message.Events.ToDictionary(e => e.EventGuid);

            foreach (var alarm in alarmsToProcess)
            {
                var eventGuid = alarm.AlarmDetails?.FirstOrDefault()?.EventGuid;
                if (eventGuid is null)
                {
                    continue;
                }

                if (eventsDict.TryGetValue(eventGuid.Value, out var ev))
                {
                    // Removing the guid here is what keeps it out of the later extern-id lookup.
                    alarmsToGo.Remove(eventGuid.Value);
                    alarm.Name = ev.Text;
                    // Every detail gets the event text, not only the first one.
                    foreach (var detail in alarm.AlarmDetails)
                    {
                        detail.EventName = ev.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Only EventGuids, PagingRequest and UserContext are set. All other filters stay at their
        /// defaults.
        /// </summary>
        private class EventsRequest : IEventsRequest
        {
            public List<string> DeviceIds { get; set; }

            public List<string> EventTypeIds { get; set; }

            public IReadOnlyList<Guid> EventGuids { get; set; }

            public PagingRequest PagingRequest { get; set; }

            public UserContext UserContext { get; set; }

            public string DivisionId { get; set; }

            public string Firstname { get; set; }

            public string Lastname { get; set; }

            public string PersonNo { get; set; }

            public string CardNo { get; set; }

            public string UserName { get; set; }

            public string DeviceName { get; set; }

            public string AreaName { get; set; }

            public bool TimeSlotMode { get; set; }
            public DateTimeOffset? FromDateTime { get; set; }
            public DateTimeOffset? UntilDateTime { get; set; }
        }

        private class LegacyEventsRequest : IEventsByAceEventNoRequest
        {
            public PagingRequest PagingRequest { get; set; }

            public UserContext UserContext { get; set; }

            public IReadOnlyList<long> AceEventNos { get; set; }
        }
    }
}
