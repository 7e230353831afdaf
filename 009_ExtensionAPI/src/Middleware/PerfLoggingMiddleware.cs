/*
 * Opens a timed log operation, named after the request path at Information level, around the rest
 * of the pipeline; the using declaration disposes it once the downstream call completes or throws.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Toolkit.Logging.Loggers;

namespace Extension.API.Middleware;

public sealed class PerfLoggingMiddleware
{
  private readonly Microsoft.Extensions.Logging.ILogger<PerfLoggingMiddleware> _logger;
  private readonly RequestDelegate _next;

  public PerfLoggingMiddleware(RequestDelegate next, Microsoft.Extensions.Logging.ILogger<PerfLoggingMiddleware> logger)
  {
    _next = next;
    _logger = logger;
  }

  public async Task InvokeAsync(HttpContext context)
  {
    using var _ = _logger.TimedOperation($"{context.Request.Path}", LogLevel.Information);

    await _next(context);
  }
}
