/*
 * Creates a named mutex once per process to tell whether this is the first instance in the current
 * session, and exposes that result through IsCreatedNew.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

internal static partial class SingleInstance
{
    #region Private Fields

    private static readonly Mutex _SingletonMutex;
    private static readonly string _MutexName;

    #endregion

    #region Constructor
    static SingleInstance()
    {
        // The session id prefix gives each logon session its own mutex name.
        _MutexName = Process.GetCurrentProcess().SessionId.ToString() + "D4C08EE6-E7E2-4C0F-8BB3-B02439B89920";
        if (MyIdentity.BI.MyEditeur.Editeur.IsEditeurFreemium)
        {
            _MutexName += "-Freemium";
        }
        // Passing true requests initial ownership, and the static field keeps the mutex
        // referenced.
        _SingletonMutex = new Mutex(true, _MutexName, out bool createdNew);

        IsCreatedNew = createdNew;
    }

    #endregion

    public static bool IsCreatedNew { get; }

    public static event EventHandler<GalroVik.FW.Events.EventArgs<List<string>>>? ReceivingCommandLineArgsFromOtherInstanceEvent;
}
