/*
 * Raises ElapsedEvent repeatedly on a timer that starts as soon as the object is built, holding a
 * connection and a callback as fields, and Dispose closes the timer.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using System.Timers;

internal sealed partial class RefreshTimer : IDisposable
{
    private readonly System.Timers.Timer _timer;

    private readonly IAuthentificationConnection _serviceRepartitionMaintenance;

    private readonly Action _action;

    public RefreshTimer(IAuthentificationConnection serviceRepartitionMaintenance, Action action)
    {
        _serviceRepartitionMaintenance = serviceRepartitionMaintenance;
        _action = action;

        // The interval is in milliseconds, so 15000 fires every 15 seconds, and AutoReset keeps it
        // repeating.
        _timer = new System.Timers.Timer(15000);
        _timer.AutoReset = true;
        _timer.Elapsed += ElapsedEvent;
        _timer.Start();
    }

    public void Dispose()
    {
        _timer.Close();
    }
}
