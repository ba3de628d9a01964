using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Infrastructure.Idempotency;
using MediatR;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    /// <summary>
    /// Binds ResetAlarmCommand to the IdentifiedCommandHandler base with the mediator and request
    /// manager. A request the base treats as a duplicate is answered with ApiResponse.Success.
    /// </summary>
    public class ResetAlarmIdentifiedCommandHandler : IdentifiedCommandHandler<ResetAlarmCommand, ApiResponse>
    {
        public ResetAlarmIdentifiedCommandHandler(IMediator mediator, IRequestManager requestManager) : base(mediator, requestManager)
        {
        }

        protected override ApiResponse CreateResultForDuplicateRequest()
        {
            return ApiResponse.Success;
        }
    }
}
