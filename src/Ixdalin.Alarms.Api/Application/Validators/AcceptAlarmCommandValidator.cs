/*
 * FluentValidation rules for accepting an alarm: the command fails only when its alarm identifier
 * is the empty Guid.
 */
using Ixdalin.Alarms.Api.Application.Commands;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="AcceptAlarmCommand"/> instances.
    /// </summary>
    public class AcceptAlarmCommandValidator : AbstractValidator<AcceptAlarmCommand>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AcceptAlarmCommandValidator()
        {
            // The When guard runs NotEmpty only for Guid.Empty, so the rule fails exactly then
            // with the message below.
            RuleFor(command => command.AlarmId)
                .NotEmpty()
                .When(command => command.AlarmId == System.Guid.Empty)
                .WithMessage("No valid alarm identifier provided.");
        }
    }
}
