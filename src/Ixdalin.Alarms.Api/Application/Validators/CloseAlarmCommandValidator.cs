/*
 * Rules for closing an alarm: the command needs a non-empty alarm identifier and a resolution
 * text, and each failure is reported with its own message.
 */
using Ixdalin.Alarms.Api.Application.Commands;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="CloseAlarmCommand"/> instances.
    /// </summary>
    public class CloseAlarmCommandValidator : AbstractValidator<CloseAlarmCommand>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CloseAlarmCommandValidator()
        {
            RuleFor(command => command.AlarmId)
                .NotEmpty()
                .When(command => command.AlarmId == System.Guid.Empty)
                .WithMessage("No valid alarm identifier provided.");

            // The guard lets the rule run only for null or empty text, so a resolution made only
            // of spaces passes, even though NotEmpty alone would reject it.
            RuleFor(command => command.Resolution)
                .NotEmpty()
                .When(command => string.IsNullOrEmpty(command.Resolution))
                .WithMessage("Resolution text must not be empty if alarm is closed.");
        }
    }
}
