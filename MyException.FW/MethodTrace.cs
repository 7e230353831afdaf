using System;
using System.Diagnostics;

namespace MyException.FW;

/// <summary>
/// Traces a method's run: its name and detail, then its duration when the returned scope is disposed.
/// </summary>
public static class MethodTrace
{
    public static IDisposable Trace(string methode, string detail)
    {
        var chrono = Stopwatch.StartNew();
        System.Diagnostics.Trace.WriteLine($"{methode} {detail}");
        return new Fin(() => System.Diagnostics.Trace.WriteLine($"{methode} {chrono.ElapsedMilliseconds} ms"));
    }

    private sealed class Fin(Action action) : IDisposable
    {
        public void Dispose() => action();
    }
}
