using Ixdalin.Alarms.Infrastructure.Idempotency;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    /// <summary>
    /// Handles an identified command: a request id seen before gets the duplicate result, otherwise the inner command is sent.
    /// </summary>
    public abstract class IdentifiedCommandHandler<TCommand, TResponse> : IRequestHandler<IdentifiedCommand<TCommand, TResponse>, TResponse>
        where TCommand : IRequest<TResponse>
    {
        private readonly IMediator _mediator;
        private readonly IRequestManager _requestManager;

        protected IdentifiedCommandHandler(IMediator mediator, IRequestManager requestManager)
        {
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _requestManager = requestManager ?? throw new ArgumentNullException(nameof(requestManager));
        }

        /// <summary>
        /// Creates the result returned for a request id that was already handled.
        /// </summary>
        protected abstract TResponse CreateResultForDuplicateRequest();

        public async Task<TResponse> Handle(IdentifiedCommand<TCommand, TResponse> request, CancellationToken cancellationToken)
        {
            if (await _requestManager.ExistAsync(request.Id))
            {
                return CreateResultForDuplicateRequest();
            }

            await _requestManager.CreateRequestForCommandAsync<TCommand>(request.Id);
            return await _mediator.Send(request.Command, cancellationToken);
        }
    }
}
