namespace ServerIdentity
{
    /// <summary>The server's log (Serilog's shared logger).</summary>
    internal static class Logger
    {
        public static Serilog.ILogger Log => Serilog.Log.Logger;
    }
}
