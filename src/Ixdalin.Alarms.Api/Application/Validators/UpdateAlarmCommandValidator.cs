/*
 * Requires a non-empty Resolution only when the command sets the status to Closed; other statuses
 * accept any resolution.
 */
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Contracts;
using FluentValidation;

namespace Ixdalin.Alarms.Api.Application.Validators
{
    public class UpdateAlarmCommandValidator : AbstractValidator<UpdateAlarmCommand>
    {
        public UpdateAlarmCommandValidator()
        {
            RuleFor(command => command.Resolution).NotEmpty().When(command => command.AlarmStatus == AlarmStatus.Closed)
                .WithMessage("Resolution text must not be empty if alarm is closed.");
        }
    }
}
