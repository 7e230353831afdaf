/*
 * Wraps the rest of the request pipeline in a try/catch, logs any exception thrown downstream, and
 * writes an HTTP result chosen from the exception's type instead of letting the exception
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Results = Microsoft.AspNetCore.Http.Results;

namespace Extension.API.Middleware;

public sealed class ExceptionHandlingMiddleware
{
  private readonly Microsoft.Extensions.Logging.ILogger<ExceptionHandlingMiddleware> _logger;
  private readonly RequestDelegate _next;

  public ExceptionHandlingMiddleware(RequestDelegate next, Microsoft.Extensions.Logging.ILogger<ExceptionHandlingMiddleware> logger)
  {
    _next = next;
    _logger = logger;
  }

  public async Task InvokeAsync(HttpContext context)
  {
    try
    {
      await _next(context);
    }
    catch (Exception ex)
    {
      await HandleExceptionAsync(context, ex);
    }
  }

  private async Task HandleExceptionAsync(HttpContext context, Exception ex)
  {
    _logger.LogError(ex, "ExceptionHandlingMiddleware catched an exception");

    // Each arm also matches subclasses of its type: ApplicationException gives 400,
    // KeyNotFoundException gives 404, UnauthorizedAccessException gives 401, and anything else
    // gives a 500 problem-details response carrying the exception message.
    var result = ex switch
    {
      ApplicationException => Results.BadRequest("A functional error has occured"),
      KeyNotFoundException => Results.NotFound("The object was not found"),
      UnauthorizedAccessException => Results.Unauthorized(),
      _ => Results.Problem(ex.Message),
    };
    await result.ExecuteAsync(context);
  }
}
