/*
 * Extension methods that create a timed log operation on a logger and hand it back as IDisposable;
 * the clock runs from the call until the caller disposes it, logging at Information unless another
 * level is given.
 */
#region

using System;
using Microsoft.Extensions.Logging;

#endregion

namespace MyLiteDB.Database.Loggers;

public static class TimedLogOperationExtension
{
    public static IDisposable TimedOperation<T>(
        this ILogger<T> logger,
        string message,
        LogLevel loglevel = LogLevel.Information,
        params object[] args)
    {
        // T only picks the generic subclass, which behaves the same as the base.
        return new TimedLogOperation<T>(logger, loglevel, message, args);
    }
    
    public static IDisposable TimedOperation(
        this ILogger logger,
        string message,
        LogLevel loglevel = LogLevel.Information,
        params object[] args)
    {
        return new TimedLogOperation(logger, loglevel, message, args);
    }
}
