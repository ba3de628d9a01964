/*
 * Translates alarm and alarm-rule data between the domain aggregates and the API models in both
 * directions, and turns an AlarmHistoryQuery into an AlarmQuery. Going out, the domain status,
 * priority and category types become Contracts enums by casting their Id. Coming in, the Contracts
 * enums are matched case by case to domain values through private helpers that throw on any
 * unlisted value. Nested members such as rules, details, triggers and histories are converted
 * through the other maps registered here, so each nested pair needs its own map in this profile.
 */
using System;
using System.Linq;
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using AlarmDomain = Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate.Alarm;
using AlarmDetailDomain = Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate.AlarmDetail;

namespace Ixdalin.Alarms.Api.Infrastructure.AutoMapper
{
    public class AlarmsProfile : Profile
    {
        /// <summary>
        /// Every map is registered when AutoMapper builds the profile. The explicit MapFrom calls
        /// name the source members directly, and the nested type maps below handle the values they
        /// return.
        /// </summary>
        public AlarmsProfile()
        {
            CreateMap<AlarmDomain, AlarmModel>()
                .ForMember(d => d.AlarmRule, opt => opt.MapFrom(src => src.AlarmRule))
                .ForMember(d => d.AlarmDetails, opt => opt.MapFrom(src => src.AlarmDetails))
                .ForMember(d => d.AlarmStatus, opt => opt.MapFrom(src => src.AlarmStatus))
                .ForMember(d => d.AlarmPriority, opt => opt.MapFrom(src => src.AlarmPriority))
                .ForMember(d => d.AlarmCategory, opt => opt.MapFrom(src => src.AlarmCategory));

            // The same as the AlarmModel map but it also carries AlarmHistories, which are
            // converted one element at a time through the AlarmHistory to AlarmHistoryModel map.
            CreateMap<AlarmDomain, AlarmAuditTrailModel>()
                .ForMember(d => d.AlarmRule, opt => opt.MapFrom(src => src.AlarmRule))
                .ForMember(d => d.AlarmDetails, opt => opt.MapFrom(src => src.AlarmDetails))
                .ForMember(d => d.AlarmStatus, opt => opt.MapFrom(src => src.AlarmStatus))
                .ForMember(d => d.AlarmPriority, opt => opt.MapFrom(src => src.AlarmPriority))
                .ForMember(d => d.AlarmHistories, opt => opt.MapFrom(src => src.AlarmHistories))
                .ForMember(d => d.AlarmCategory, opt => opt.MapFrom(src => src.AlarmCategory));

            // Only the three event identifiers are named here; any other same-named members are
            // matched by AutoMapper's naming convention.
            CreateMap<AlarmDetailDomain, AlarmDetailModel>()
                .ForMember(d => d.EventGuid, opt => opt.MapFrom(src => src.EventGuid))
                .ForMember(d => d.EventExternId, opt => opt.MapFrom(src => src.EventExternId))
                .ForMember(d => d.EventDomainId, opt => opt.MapFrom(src => src.EventDomainId));

            // The cast does no checking. A domain status with Id 2 becomes whichever Contracts
            // value has the underlying number 2, so the Ids must line up with the enum numbers. An
            // Id with no matching member gives an unnamed enum value rather than an error.
            CreateMap<AlarmStatus, Contracts.AlarmStatus>()
                .ConvertUsing(src => (Contracts.AlarmStatus)src.Id);

            CreateMap<AlarmPriority, Contracts.AlarmPriority>()
                .ConvertUsing(src => (Contracts.AlarmPriority)src.Id);

            CreateMap<AlarmCategory, Contracts.AlarmCategory>()
                .ConvertUsing(src => (Contracts.AlarmCategory)src.Id);

            // Mapped purely by member names, with no overrides.
            CreateMap<AlarmHistory, AlarmHistoryModel>();

            // Rule

            CreateMap<Domain.AggregatesModel.AlarmRuleAggregate.AlarmRule, AlarmRuleModel>()
                .ForMember(d => d.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(d => d.DefaultPriority, opt => opt.MapFrom(src => src.DefaultPriority))
                .ForMember(d => d.AlarmCategory, opt => opt.MapFrom(src => src.Category))
                .ForMember(d => d.EventTriggers, opt => opt.MapFrom(src => src.EventTriggers));

            // Triggers reach this map through the EventTriggers collection of the rule map above.
            CreateMap<Domain.AggregatesModel.AlarmRuleAggregate.AlarmEventTrigger, AlarmEventTriggerModel>()
                .ForMember(d => d.PriorityOverride, opt => opt.MapFrom(src => src.PriorityOverride));

            // RowVersion and AlarmHistories are ignored, so neither is ever set from the incoming
            // model. Those domain members keep the values AutoMapper gives them, or their existing
            // values when mapping onto an existing object.
            CreateMap<AlarmModel, AlarmDomain>()
                .ForMember(d => d.AlarmRule, opt => opt.MapFrom(src => src.AlarmRule))
                .ForMember(d => d.AlarmDetails, opt => opt.MapFrom(src => src.AlarmDetails))
                .ForMember(d => d.AlarmStatus, opt => opt.MapFrom(src => src.AlarmStatus))
                .ForMember(d => d.AlarmCategory, opt => opt.MapFrom(src => src.AlarmCategory))
                .ForMember(d => d.AlarmPriority, opt => opt.MapFrom(src => src.AlarmPriority))
                .ForMember(d => d.RowVersion, opt => opt.Ignore())
                .ForMember(d => d.AlarmHistories, opt => opt.Ignore());

            CreateMap<AlarmDetailModel, AlarmDetailDomain>()
                .ForMember(d => d.EventDomainId, opt => opt.MapFrom(src => src.EventDomainId));

            // The inbound direction matches values by name through GetStatus rather than casting a
            // number, so an undefined Contracts value fails here instead of passing through.
            CreateMap<Contracts.AlarmStatus, AlarmStatus>()
                .ConvertUsing(src => GetStatus(src));

            CreateMap<Contracts.AlarmPriority, AlarmPriority>()
                .ConvertUsing(src => GetPriority(src));

            CreateMap<Contracts.AlarmCategory, AlarmCategory>()
                .ConvertUsing(src => GetCategory(src));

            CreateMap<AlarmHistoryModel, AlarmHistory>();

            // The model's AlarmCategory feeds the domain Category. The rule's Alarms collection
            // and RowVersion are left unmapped.
            CreateMap<AlarmRuleModel, Domain.AggregatesModel.AlarmRuleAggregate.AlarmRule>()
                .ForMember(d => d.EventTriggers, opt => opt.MapFrom(src => src.EventTriggers))
                .ForMember(d => d.Category, opt => opt.MapFrom(src => src.AlarmCategory))
                .ForMember(d => d.Alarms, opt => opt.Ignore())
                .ForMember(d => d.RowVersion, opt => opt.Ignore());

            CreateMap<AlarmEventTriggerModel, Domain.AggregatesModel.AlarmRuleAggregate.AlarmEventTrigger>()
                .ForMember(d => d.PriorityOverride, opt => opt.MapFrom(src => src.PriorityOverride));

            // Each filter field, including the Take limit, is copied one to one into the domain
            // query.
            CreateMap<AlarmHistoryQuery, AlarmQuery>()
                .ForMember(dest => dest.Owner, opt => opt.MapFrom(src => src.Owner))
                .ForMember(dest => dest.AlarmRuleId, opt => opt.MapFrom(src => src.AlarmRuleId))
                .ForMember(dest => dest.CreatedFrom, opt => opt.MapFrom(src => src.CreatedFrom))
                .ForMember(dest => dest.CreatedUntil, opt => opt.MapFrom(src => src.CreatedUntil))
                .ForMember(dest => dest.Priority, opt => opt.MapFrom(src => src.Priority))
                .ForMember(dest => dest.SourceId, opt => opt.MapFrom(src => src.SourceId))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.Take, opt => opt.MapFrom(src => src.Take));
        }

        /// <summary>
        /// Maps exactly five values, for example Contracts.AlarmStatus.OnHold becomes
        /// AlarmStatus.OnHold. Any other value, such as one added to the Contracts enum later or an
        /// undefined number, throws ArgumentOutOfRangeException, which stops the whole mapping
        /// call.
        /// </summary>
        private static AlarmStatus GetStatus(Contracts.AlarmStatus status)
        {
            return status switch
            {
                Contracts.AlarmStatus.New => AlarmStatus.New,
                Contracts.AlarmStatus.InProgress => AlarmStatus.InProgress,
                Contracts.AlarmStatus.OnHold => AlarmStatus.OnHold,
                Contracts.AlarmStatus.Closed => AlarmStatus.Closed,
                Contracts.AlarmStatus.Deleted => AlarmStatus.Deleted,
                _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
            };
        }

        /// <summary>
        /// Only Low, Normal and High are accepted. Any other Contracts priority throws
        /// ArgumentOutOfRangeException, so a new priority needs its own case here.
        /// </summary>
        private static AlarmPriority GetPriority(Contracts.AlarmPriority priority)
        {
            return priority switch
            {
                Contracts.AlarmPriority.Low => AlarmPriority.Low,
                Contracts.AlarmPriority.Normal => AlarmPriority.Normal,
                Contracts.AlarmPriority.High => AlarmPriority.High,
                _ => throw new ArgumentOutOfRangeException(nameof(priority), priority, null)
            };
        }

        /// <summary>
        /// Threat, Critical, Warning and Maintenance map to the matching domain categories. Every
        /// other value throws ArgumentOutOfRangeException with the rejected category attached.
        /// </summary>
        private static AlarmCategory GetCategory(Contracts.AlarmCategory category)
        {
            return category switch
            {
                Contracts.AlarmCategory.Threat => AlarmCategory.Threat,
                Contracts.AlarmCategory.Critical => AlarmCategory.Critical,
                Contracts.AlarmCategory.Warning => AlarmCategory.Warning,
                Contracts.AlarmCategory.Maintenance => AlarmCategory.Maintenance,
                _ => throw new ArgumentOutOfRangeException(nameof(category), category, null)
            };
        }
    }
}
