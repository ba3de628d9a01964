/*
 * Finds alarms for an audit trail. It starts from the alarms the current user may see, adds each
 * filter set on an AlarmHistoryQuery, and sorts and pages the result when asked. It then loads the
 * result, masks it through IAlarmMasker and maps it to AlarmAuditTrailModel.
 */
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services
{
    public class AlarmHistoryService: IAlarmHistoryService
    {
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;
        private readonly IAlarmMasker _alarmMasker;
        private readonly IMapper _mapper;

        public AlarmHistoryService(IAlarmRepository alarmRepository, IUserService userService, IAlarmMasker alarmMasker, IMapper mapper)
        {
            _alarmRepository = alarmRepository;
            _userService = userService;
            _alarmMasker = alarmMasker;
            _mapper = mapper;
        }

        /// <summary>
        /// A null query is swapped for a default-constructed one, so calling with no argument runs
        /// with that query's default values.
        /// </summary>
        public async Task<IList<AlarmAuditTrailModel>> QueryAsync(AlarmHistoryQuery query = null)
        {
            query ??= new AlarmHistoryQuery();
            var queryAlarms = await QueryAlarms(query).ToListAsync();
            // Masking runs on the loaded entity list before mapping, so the models are built from
            // the list after masking.
            await _alarmMasker.MaskAlarmsAsync(queryAlarms);
            return _mapper.Map<List<Alarm>, IList<AlarmAuditTrailModel>>(queryAlarms);
        }

        /// <summary>
        /// Each filter that is set adds one more Where, so the filters are combined with AND on top
        /// of the user-scoped query; nothing runs until QueryAsync lists it.
        /// </summary>
        private IQueryable<Alarm> QueryAlarms(AlarmHistoryQuery query)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));

            var alarmsQuery = GetUserQueryable(_alarmRepository.All);

            if (query.AlarmRuleId.HasValue)
            {
                alarmsQuery = alarmsQuery.Where(e => e.AlarmRuleId == query.AlarmRuleId.Value);
            }

            if (!string.IsNullOrEmpty(query.SourceId))
            {
                alarmsQuery = alarmsQuery.Where(e => e.SourceId == query.SourceId);
            }

            if (query.Priority.HasValue)
            {
                // Contract enum values are mapped to domain enumeration types so the database
                // filter can compare by Id.
                var priority = _mapper.Map<Contracts.AlarmPriority, AlarmPriority>(query.Priority.Value);
                alarmsQuery = alarmsQuery.Where(e => e.AlarmPriority.Id == priority.Id);
            }

            if (query.Status != null && query.Status.Any())
            {
                // An alarm matches when its status is any one of the requested statuses.
                var statuses = _mapper.Map<IEnumerable<Contracts.AlarmStatus>, IEnumerable<AlarmStatus>>(query.Status).Select(x => x.Id);
                alarmsQuery = alarmsQuery.Where(e => statuses.Contains(e.AlarmStatus.Id));
            }

            if (!string.IsNullOrEmpty(query.Owner))
            {
                alarmsQuery = alarmsQuery.Where(e => e.Owner == query.Owner);
            }

            if (query.CreatedFrom.HasValue)
            {
                alarmsQuery = alarmsQuery.Where(e => e.CreatedOn >= query.CreatedFrom.Value);
            }

            if (query.CreatedUntil.HasValue)
            {
                // The range includes CreatedFrom and excludes CreatedUntil, so one day is selected
                // with midnight to the next midnight.
                alarmsQuery = alarmsQuery.Where(e => e.CreatedOn < query.CreatedUntil.Value);
            }
            
            if (!string.IsNullOrEmpty(query.UserName))
            {
                // This keeps alarms that have at least one history entry changed by that user
                // name, not only the owner.
                alarmsQuery = alarmsQuery.Where(e => e.AlarmHistories.Any(x => x.ChangedBy == query.UserName));
            }

            if (query.Category != null && query.Category.Any())
            {
                var categories = _mapper.Map<IEnumerable<Contracts.AlarmCategory>, IEnumerable<AlarmCategory>>(query.Category)
                    .Select(x => x.Id).ToList();
                alarmsQuery = alarmsQuery.Where(e => categories.Contains(e.AlarmCategory.Id));
            }
                        
            // Ordering (category Id descending, then newest first) is added only when paging, so
            // Skip and Take act on a defined order; unpaged results keep database order.
            if (query.Skip > 0 || query.Take > 0)
            {
                alarmsQuery = alarmsQuery.OrderByDescending(av => av.AlarmCategory.Id)
                                         .ThenByDescending(av => av.CreatedOn);                                        
            }

            // Skip runs before Take, so Skip 20 and Take 10 return items 21 to 30 of the ordered
            // list.
            if (query.Skip > 0)
            {
                alarmsQuery = alarmsQuery.Skip(query.Skip);
            }

            if (query.Take > 0)
            {
                alarmsQuery = alarmsQuery.Take(query.Take);
            }            

            return alarmsQuery;
        }

        /// <summary>
        /// Every history query passes through here first, so no filter can reach alarms outside the
        /// user's scope.
        /// </summary>
        private IQueryable<Alarm> GetUserQueryable(IQueryable<Alarm> query)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));

            var user = _userService.GetUser();
            if (user == null)
            {
                // A missing user stops the query with this exception rather than returning an
                // empty list.
                throw new UnauthorizedAccessException("Cannot accept an GetAllAlarmsAsync without a valid user");
            }

            var divisionIds = user.DivisionIds.ToList();
            var alarmCategories = user.AlarmCategories.Select(x => AlarmCategory.FromName(x).Id).ToList();

            // Alarms with no division are visible to any user. The alarm's category must also be
            // in the user's category list, so a user with no categories gets no alarms.
            return query
                .Where(e => e.DivisionId == null || divisionIds.Contains(e.DivisionId))
                .Where(e => alarmCategories.Contains(e.AlarmCategory.Id));
        }
    }
}
