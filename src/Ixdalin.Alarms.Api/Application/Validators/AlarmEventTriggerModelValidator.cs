/*
 * Checks that an alarm event trigger names both an event domain and an event type. Each missing
 * value adds its own message, so both can be reported together.
 */
using Ixdalin.Alarms.Api.Models;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="AlarmEventTriggerModel"/> instances.
    /// </summary>
    public class AlarmEventTriggerModelValidator : AbstractValidator<AlarmEventTriggerModel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AlarmEventTriggerModelValidator()
        {
            // NotEmpty rejects null as well as the property type's empty or default value.
            RuleFor(m => m.EventDomainId)
                .NotEmpty()
                .WithMessage("Event trigger domain must be specified.");

            RuleFor(m => m.EventTypeId)
                .NotEmpty()
                .WithMessage("Event trigger type must be specified.");
        }
    }
}
