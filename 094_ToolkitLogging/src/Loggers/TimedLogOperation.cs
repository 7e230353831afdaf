/*
 * Measures time from construction until Dispose, then writes one log entry at the chosen level
 * with the elapsed milliseconds.
 */
using System;
using System.Diagnostics;

using Microsoft.Extensions.Logging;

namespace Toolkit.Logging.Loggers;

public sealed class TimedLogOperation<T>(ILogger<T> logger, LogLevel logLevel, string message, object[] args) : IDisposable
{
    private readonly Stopwatch stopwatch = Stopwatch.StartNew();

    public void Dispose()
    {
        stopwatch.Stop();
        // The prefixed string is the message template, so args fill placeholders inside message.
        logger.Log(logLevel, $"[Local.Time] {stopwatch.ElapsedMilliseconds}ms :: {message}", args);
    }
}
