using System.Diagnostics;

/// <summary>
/// Reports a value that a switch of the editor does not handle; the caller then goes on with its
/// default result.
/// </summary>
internal static class ErrorReporter
{
    public static void SignalerValeurInattendue<T>(T valeur) where T : System.Enum
    {
        Trace.TraceError($"{typeof(T).Name}: unexpected value {valeur}");
    }
}
