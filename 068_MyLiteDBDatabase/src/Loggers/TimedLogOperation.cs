/*
 * Measures the time between construction and Dispose, then logs the message with the elapsed
 * milliseconds appended, so callers wrap the timed work in a using block. The generic subclass
 * only forwards to the base constructor and adds no behavior.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace MyLiteDB.Database.Loggers;

public class TimedLogOperation : IDisposable
{
    private readonly object[] _args;
    private readonly ILogger _logger;
    private readonly LogLevel _logLevel;
    private readonly string _message;
    private readonly Stopwatch _stopwatch;

    public TimedLogOperation(ILogger logger, LogLevel logLevel, string message, object[] args)
    {
        this._logger = logger;
        this._logLevel = logLevel;
        this._message = message;
        this._args = args;
        // Timing starts here, so the measured span runs from construction until Dispose is called.
        _stopwatch = Stopwatch.StartNew();
    }

    public void Dispose()
    {
        _stopwatch.Stop();
        // The " - N ms" suffix becomes part of the message template, and _args fill any
        // placeholders in the original message.
        _logger.Log(_logLevel, $"{_message} - {_stopwatch.ElapsedMilliseconds} ms", _args);
    }
}

public class TimedLogOperation<T> : TimedLogOperation
{
    public TimedLogOperation(ILogger logger, LogLevel logLevel, string message, object[] args) : base(logger,
        logLevel, message, args)
    {
    }
}
