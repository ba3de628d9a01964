/*
 * A MediatR pipeline step that runs every registered validator on the request before the handler.
 * Any validation error stops the request with an exception; otherwise the rest of the pipeline
 * runs and its response is returned.
 */
using Ixdalin.Alarms.Domain.Exceptions;
using FluentValidation;
using MediatR;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Behaviors
{
    public class ValidatorBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        private readonly IValidator<TRequest>[] _validators;

        public ValidatorBehavior(IValidator<TRequest>[] validators)
        {
            _validators = validators;
        }

        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            // ToList forces every validator to run, even after one fails, so all errors are
            // gathered together. With no validators the list is empty and the request passes
            // through.
            var failures = _validators
                .Select(validator => validator.Validate(request))
                .SelectMany(result => result.Errors)
                .Where(error => error != null)
                .ToList();

            if (failures.Any())
                throw new AlarmDomainException(
                    $"Command Validation Errors for type {typeof(TRequest).Name}", new ValidationException("Validation exception", failures)
                );

            var response = await next();
            return response;
        }
    }
}
