/*
 * Turns a logger into a disposable timer that logs the message with elapsed milliseconds when
 * disposed.
 */
using System;

using Microsoft.Extensions.Logging;

namespace Toolkit.Logging.Loggers;

public static class LoggerExtension
{
    public static IDisposable TimedOperation<T>(this ILogger<T> logger, string message, LogLevel loglevel = LogLevel.Information, params object[] args) => new TimedLogOperation<T>(logger, loglevel, message, args);
}
