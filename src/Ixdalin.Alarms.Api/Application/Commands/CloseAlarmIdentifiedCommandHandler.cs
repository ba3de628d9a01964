/*
 * Idempotent entry point for closing an alarm. The base handler forwards a new request id to the
 * close command, and a repeated id is answered with success without closing the alarm again.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Infrastructure.Idempotency;
using MediatR;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class CloseAlarmIdentifiedCommandHandler : IdentifiedCommandHandler<CloseAlarmCommand, ApiResponse>
    {
        public CloseAlarmIdentifiedCommandHandler(IMediator mediator, IRequestManager requestManager) : base(mediator, requestManager)
        {
        }

        protected override ApiResponse CreateResultForDuplicateRequest()
        {
            return ApiResponse.Success;
        }
    }
}
