/*
 * Validates the details attached to a new alarm: a null detail list is accepted, but every detail
 * present must be non-null and carry an event source id.
 */
using System.Linq;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Models;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="CreateAlarmCommand"/> instances.
    /// </summary>
    public class CreateAlarmCommandValidator : AbstractValidator<CreateAlarmCommand>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateAlarmCommandValidator()
        {
            RuleFor(command => command.AlarmDetails)
                .Must(details => details == null || details.All(IsValidDetail))
                .WithMessage("Alarm detail must contain event data");
        }

        static bool IsValidDetail(AlarmDetailModel alarmDetail)
        {
            // A null entry counts as invalid rather than being skipped.
            if (alarmDetail == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(alarmDetail.EventSourceId);
        }
    }
}
