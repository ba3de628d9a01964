/*
 * Validates a request to mark alarms deleted: it requires alarm identifiers or a deletion cutoff
 * date, caps the identifier list at 100 entries, and requires a resolution text in every case.
 */
using Ixdalin.Alarms.Api.Application.Commands;
using FluentValidation;
using System.Linq;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    /// <summary>
    /// Validator for <see cref="MarkDeleteAlarmCommand"/> instances.
    /// </summary>
    public class MarkDeleteAlarmCommandValidator : AbstractValidator<MarkDeleteAlarmCommand>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MarkDeleteAlarmCommandValidator()
        {
            // Empty() is used as a size cap: it only runs when there are more than 100
            // identifiers, and then always fails because the list is non-empty; so 101 ids give
            // this error, while 100 ids skip the rule.
            RuleFor(command => command.AlarmIds)
                .Empty()
                .When(command => command.AlarmIds != null && command.AlarmIds.Count > 100)
                .WithMessage("Too many alarms identifiers provided.");

            // This rule and the next share one condition, so when both targets are missing the
            // caller gets the same message twice.
            RuleFor(command => command.AlarmIds)
                .NotEmpty()
                .When(command => !IsValid(command))
                .WithMessage("Either alarms identifiers or a deletion date must be defined.");

            RuleFor(command => command.DeleteOlderThan)
                .NotEmpty()
                .When(command => !IsValid(command))
                .WithMessage("Either alarms identifiers or a deletion date must be defined.");

            // The condition matches exactly the values NotEmpty rejects, so any null or empty
            // Resolution fails, whatever the other fields hold.
            RuleFor(command => command.Resolution)
                .NotEmpty()
                .When(command => string.IsNullOrEmpty(command.Resolution))
                .WithMessage("Resolution text must not be empty if alarm is closed.");
        }

        bool IsValid(MarkDeleteAlarmCommand cmd)
        {
            // With no identifiers, only a cutoff date makes the command acceptable; any non-empty
            // identifier list passes by itself, with or without a date.
            if (cmd.AlarmIds == null || !cmd.AlarmIds.Any())
            {
                return cmd.DeleteOlderThan.HasValue;
            }

            return true;
        }
    }
}
