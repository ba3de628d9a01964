/*
 * Rejects a reset command whose Username is null or empty, with a fixed message.
 */
using Ixdalin.Alarms.Api.Application.Commands;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    public class ResetAlarmCommandValidator : AbstractValidator<ResetAlarmCommand>
    {
        public ResetAlarmCommandValidator()
        {
            RuleFor(command => command.Username).NotEmpty().When(command => string.IsNullOrEmpty(command.Username))
                .WithMessage("Username must not be empty.");
        }
    }
}
