using Ixdalin.Alarms.Api.Application.Commands;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="CreateAlarmRuleCommand"/> instances.
    /// </summary>
    public class CreateAlarmRuleValidator : AbstractValidator<CreateAlarmRuleCommand>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateAlarmRuleValidator()
        {
            // all nested triggers are validated using AlarmEventTriggerModelValidator
            RuleFor(command => command.EventTriggers)
                .NotEmpty()
                .WithMessage("Alarm rule must contain at least one trigger.");

            // The NotEmpty rule above rejects a null or empty list. Each trigger is then checked
            // for domain and type.
            RuleForEach(command => command.EventTriggers).SetValidator(new AlarmEventTriggerModelValidator());
        }
    }
}
