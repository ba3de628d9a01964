namespace Ixdalin.Alarms.Api.Application.Commands
{
    using Ixdalin.Alarms.Api.Models;
    using Ixdalin.Alarms.Infrastructure.Idempotency;
    using MediatR;

    /// <summary>
    /// Accept alarm identified command handler.
    /// </summary>
    public class AcceptAlarmIdentifiedCommandHandler : IdentifiedCommandHandler<AcceptAlarmCommand, ApiResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcceptAlarmIdentifiedCommandHandler"/> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="requestManager">The request manager.</param>
        public AcceptAlarmIdentifiedCommandHandler(IMediator mediator, IRequestManager requestManager)
            : base(mediator, requestManager)
        {
        }

        /// <inheritdoc />
        protected override ApiResponse CreateResultForDuplicateRequest()
        {
            // A duplicate request is answered with plain success, so a client retrying an accept
            // sees the same outcome as the first call.
            return ApiResponse.Success;
        }
    }
}
