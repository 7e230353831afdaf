using FluentValidation;
using MediatR;

namespace Extension.Event.MediatR.Behaviors;

/// <summary>
/// Runs the validators of a request before its handler; a request that fails them does not reach the handler.
/// </summary>
public sealed class ValidationBehavior<TRequest, TResponse>(IEnumerable<IValidator<TRequest>> validators) : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        var context = new ValidationContext<TRequest>(request);
        var failures = (await Task.WhenAll(validators.Select(v => v.ValidateAsync(context, cancellationToken))))
            .SelectMany(result => result.Errors)
            .ToList();
        if (failures.Count != 0)
            throw new ValidationException(failures);

        return await next();
    }
}
