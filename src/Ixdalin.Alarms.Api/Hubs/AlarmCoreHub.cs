/*
 * SignalR hub for authenticated clients that keeps a context for each connection in
 * IClientContextRepository. On connect it stores the current user's division ids and alarm
 * categories under the connection id. On disconnect it first sends a ResetAlarmCommand for that
 * user through MediatR, then removes the context. Each helper catches and logs its own exceptions,
 * so a failing repository or reset never stops the base connect and disconnect handling.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Application.Services.Sessions;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Hubs
{
    [Authorize]
    public class AlarmCoreHub : Hub
    {
        private readonly ILogger<AlarmCoreHub> _logger;
        private readonly IClientContextRepository _contextRepository;
        private readonly IUserService _userService;
        private readonly IMediator _mediator;

        public AlarmCoreHub(ILogger<AlarmCoreHub> logger, IClientContextRepository contextRepository, IUserService userService, IMediator mediator)
        {
            // A missing dependency fails while the hub is being built, before any connection is
            // handled.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextRepository = contextRepository ?? throw new ArgumentNullException(nameof(contextRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        }

        public override async Task OnConnectedAsync()
        {
            // The context is stored before the base handler runs and before logging; a failure
            // here is only logged and does not stop the connection.
            await AddClientAsync(Context);
            await base.OnConnectedAsync();
            _logger.LogInformation("Client Connected. ConnectionId={ConnectionId}", Context.ConnectionId);
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            // The reset is tried first and the context is then removed. ResetAlarms swallows its
            // own errors, so removal still runs when the reset fails.
            await ResetAlarms();
            await RemoveClientAsync(Context);
            await base.OnDisconnectedAsync(exception);
            _logger.LogInformation(exception,  "Client disconnected: ConnectionId={ConnectionId}, Exception={Exception}", Context.ConnectionId, exception);
        }

        /// <summary>
        /// The work is synchronous and returns a completed task. If GetUser returns null, reading
        /// DivisionIds throws; the error is caught and logged, and the connection goes on with no
        /// stored context.
        /// </summary>
        private Task AddClientAsync(HubCallerContext context)
        {
            try
            {
                var currentUser = _userService.GetUser();
                _contextRepository.CreateContext(context.ConnectionId, currentUser.DivisionIds, currentUser.AlarmCategories);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to add client");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Follows the same catch-and-log pattern, so an unknown connection id cannot break the
        /// disconnect.
        /// </summary>
        private Task RemoveClientAsync(HubCallerContext context)
        {
            try
            {
                _contextRepository.RemoveContext(context.ConnectionId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to remove client");
            }

            return Task.CompletedTask;
        }


        private async Task ResetAlarms()
        {
            try
            {
                // A missing user or a blank name throws inside the try, so it is logged as a
                // failed reset and not raised to SignalR.
                var userName = _userService.GetUser()?.Username;

                if (string.IsNullOrWhiteSpace(userName))
                {
                    throw new UnauthorizedAccessException("Cannot accept an ResetAlarms without a valid user");
                }
                
                var command = new ResetAlarmCommand(userName);
                // A new Guid is used for every disconnect, so each reset is sent as a separate
                // identified request. The handler may still return null, which the check below
                // reads as a possible duplicate.
                var resetCommand = new IdentifiedCommand<ResetAlarmCommand, ApiResponse> (command, id: Guid.NewGuid());
                var apiResponse = await _mediator.Send(resetCommand);

                if (apiResponse == null)
                {
                    throw new InvalidOperationException("apiResponse is null, Possible duplicate request");
                }
                
                if (!apiResponse.Successful)
                {
                    // Rethrows the handler's stored exception so that the catch below logs it.
                    throw apiResponse.Error.Exception;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to reset alarm");
            }
        }
    }
}
