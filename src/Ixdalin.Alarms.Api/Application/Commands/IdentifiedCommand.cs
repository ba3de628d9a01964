using MediatR;
using System;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    /// <summary>
    /// A command carrying a request id, so that a repeated request is handled only once.
    /// </summary>
    public class IdentifiedCommand<TCommand, TResponse> : IRequest<TResponse>
        where TCommand : IRequest<TResponse>
    {
        public IdentifiedCommand(TCommand command, Guid id)
        {
            Command = command;
            Id = id;
        }

        public TCommand Command { get; }

        public Guid Id { get; }
    }
}
