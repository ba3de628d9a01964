/*
 * Reads alarms for the current user. Every query starts from a repository source and passes
 * through GetUserQueryable, which keeps only alarms in the user's divisions and alarm categories.
 * QueryAlarms then adds the optional AlarmQuery filters, and Entity Framework runs the query.
 * Lists and single alarms go through the masker before AutoMapper turns them into AlarmModel
 * objects, while the counts and the user list are computed in the database without masking. Each
 * public method reaches GetUserQueryable, so each one throws UnauthorizedAccessException when
 * IUserService resolves no user.
 */
using AutoMapper;
using Autofac.Features.Indexed;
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
    public class AlarmService : IAlarmService
    {
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;
        private readonly IAlarmMasker _alarmMasker;
        private readonly IMapper _mapper;

        public AlarmService(
            IAlarmRepository alarmRepository,
            IUserService userService,
            IAlarmMasker alarmMasker,
            IMapper mapper)
        {
            _alarmRepository = alarmRepository;
            _userService = userService;
            _alarmMasker = alarmMasker;
            _mapper = mapper;
        }

        /// <summary>
        /// Query for alarms from DataStore
        /// </summary>
        /// <param name="query">AlarmQuery parameters to filter alarms</param>
        /// <returns>List of AlarmModels</returns>
        public async Task<IList<AlarmModel>> QueryAsync(AlarmQuery query = null)
        {
            // A null query becomes a new AlarmQuery, so QueryAlarms never sees null; the alarms
            // are loaded with ToListAsync before they are masked and mapped.
            var alarmModels = await QueryAlarms(_alarmRepository.All, query ?? new AlarmQuery()).ToListAsync();
            var masked = await _alarmMasker.MaskAlarmsAsync(alarmModels);
            return _mapper.Map<IList<Alarm>, IList<AlarmModel>>(masked);
        }

        /// <summary>
        /// Query for active alarms from DataStore
        /// </summary>
        /// <param name="query">AlarmQuery parameters to filter alarms</param>
        /// <returns>List of AlarmModels</returns>
        public async Task<IList<AlarmModel>> GetActiveAlarmsAsync(AlarmQuery query = null)
        {
            query = query ?? new AlarmQuery();
            // Status is overwritten on the object passed in. Any statuses the caller set are
            // discarded, and the caller's instance still holds New and InProgress afterwards.
            query.Status = new[] { Contracts.AlarmStatus.New, Contracts.AlarmStatus.InProgress };
            var alarmModels = await QueryAlarms(_alarmRepository.AllActiveAlarms, query).ToListAsync();
            var masked = await _alarmMasker.MaskAlarmsAsync(alarmModels);
            return _mapper.Map<IList<Alarm>, IList<AlarmModel>>(masked);
        }

        /// <summary>
        /// Direct query for number of new alarms in database
        /// </summary>
        /// <returns>Count of new alarms</returns>
        public Task<int> GetNumberOfNewAlarmsAsync()
        {
            // Counted in the database on the source without includes, so no alarms are loaded; the
            // user filter still applies, so the number covers only the caller's divisions and
            // categories.
            return GetUserQueryable(_alarmRepository.AllWithoutIncludes)
                .Where(alarm => alarm.AlarmStatus == AlarmStatus.New)
                .CountAsync();
        }

        /// <summary>
        /// Direct query for number of alarms with status InProcess in database
        /// </summary>
        /// <returns>Count of alarms with status InProcess</returns>
        public Task<int> GetNumberOfInProcessAlarmsAsync()
        {
            return GetUserQueryable(_alarmRepository.AllWithoutIncludes)
                .Where(alarm => alarm.AlarmStatus == AlarmStatus.InProgress)
                .CountAsync();
        }

        /// <summary>
        /// Direct query specific alarm from Database
        /// </summary>
        /// <param name="alarmId">Alarm.</param>
        /// <returns>AlarmModel</returns> with given Id
        public async Task<AlarmModel> GetAlarmAsync(Guid alarmId)
        {
            // Reads from AllActiveAlarms, so an id outside that source returns null just like an
            // unknown id; SingleOrDefaultAsync throws if more than one row matches.
            var alarm = await GetUserQueryable(_alarmRepository.AllActiveAlarms)
                .SingleOrDefaultAsync(e => e.Id == alarmId);
            if (alarm is null) {
                return null;
            }
            await _alarmMasker.MaskAlarmsAsync(new[] { alarm });
            return _mapper.Map<Alarm, AlarmModel>(alarm);
        }

        /// <summary>
        /// Query to get alarm users from the alarms database
        /// </summary>
        public async Task<IList<string>> GetUsersAsync()
        {
            // Users come from two places, each alarm's LastUpdatedBy and each history entry's
            // ChangedBy. Both drop null and the literal AlarmsApi name and are de-duplicated in
            // the database.
            var alarmUsers = await GetUserQueryable(_alarmRepository.AllWithoutIncludes).Select(x => x.LastUpdatedBy)
                .Where(x => x != null && x != "AlarmsApi")
                .Distinct()
                .ToListAsync();

            var alarmHistoryUsers = await GetUserQueryable(_alarmRepository.AllWithoutIncludes.Include(x => x.AlarmHistories))
                .SelectMany(x => x.AlarmHistories.Select(y => y.ChangedBy))
                .Where(x => x != null && x != "AlarmsApi")
                .Distinct()
                .ToListAsync();

            // The two lists can overlap, so they are merged, de-duplicated again and sorted; for
            // example [b, a] and [a, c] give [a, b, c].
            return alarmUsers.Concat(alarmHistoryUsers).Distinct().OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Builds filters on top of the user filter. Each criterion is applied only when it is set,
        /// and all set criteria combine with AND. Nothing is executed here; the caller runs the
        /// returned query.
        /// </summary>
        private IQueryable<Alarm> QueryAlarms(IQueryable<Alarm> q, AlarmQuery query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            IQueryable<Alarm> queryable = GetUserQueryable(q);
            if (query.AlarmRuleId.HasValue)
            {
                queryable = queryable.Where(e => e.AlarmRuleId == query.AlarmRuleId.Value);
            }
            if (!string.IsNullOrEmpty(query.SourceId))
            {
                queryable = queryable.Where(e => e.SourceId == query.SourceId);
            }
            if (query.Priority.HasValue)
            {
                // The contract priority is mapped to the domain priority and compared by Id, as
                // the status filter below does.
                var priority = _mapper.Map<Contracts.AlarmPriority, AlarmPriority>(query.Priority.Value);
                queryable = queryable.Where(e => e.AlarmPriority.Id == priority.Id);
            }
            if (query.Status != null && query.Status.Any())
            {
                // Contract statuses are mapped to domain status Ids, and Contains over that list
                // becomes an IN test in the query; an empty Status array applies no status filter.
                var statuses = _mapper
                                .Map<IEnumerable<Contracts.AlarmStatus>, IEnumerable<AlarmStatus>>(query.Status)
                                .Select(x => x.Id);
                queryable = queryable.Where(e => statuses.Contains(e.AlarmStatus.Id));
            }
            if (!string.IsNullOrEmpty(query.Owner))
            {
                queryable = queryable.Where(e => e.Owner == query.Owner);
            }
            if (query.CreatedFrom.HasValue)
            {
                // CreatedFrom is inclusive and CreatedUntil exclusive, so CreatedFrom = T1 with
                // CreatedUntil = T2 keeps alarms with T1 <= CreatedOn < T2.
                queryable = queryable.Where(e => e.CreatedOn >= query.CreatedFrom.Value);
            }
            if (query.CreatedUntil.HasValue)
            {
                queryable = queryable.Where(e => e.CreatedOn < query.CreatedUntil.Value);
            }
            // Only a limited query is ordered, by category Id descending and then newest first, so
            // Take keeps the top N of that order; with Take of zero or less, neither order nor
            // limit is applied.
            if (query.Take > 0)
            {
                queryable = queryable
                                .OrderByDescending(av => av.AlarmCategory.Id)
                                .ThenByDescending(av => av.CreatedOn);
            }
            if (query.Take > 0)
            {
                queryable = queryable.Take(query.Take);
            }
            return queryable;
        }

        /// <summary>
        /// Restricts any alarm source to what the current user may see. Alarms with no DivisionId
        /// are visible to all, and others only if their division is among the user's DivisionIds.
        /// The alarm's category Id must also be in the user's categories, so a user with no
        /// categories sees no alarms.
        /// </summary>
        private IQueryable<Alarm> GetUserQueryable(IQueryable<Alarm> query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            var user = _userService.GetUser();
            if (user is null)
            {
                throw new System.UnauthorizedAccessException("Cannot accept an GetAllAlarmsAsync without a valid user");
            }

            var divisionIds = user.DivisionIds.ToList();
            // Category names from the user are turned into AlarmCategory Ids, so the database
            // filter compares Ids.
            var alarmCategories = user.AlarmCategories.Select(x => AlarmCategory.FromName(x).Id).ToList();

            return query
                .Where(e => e.DivisionId == null || divisionIds.Contains(e.DivisionId))
                .Where(e => alarmCategories.Contains(e.AlarmCategory.Id));
        }
    }
}
