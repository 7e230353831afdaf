/*
 * Decides once per process whether this is the first running instance. The static constructor
 * builds a mutex name from the Windows session id, adds a suffix for the freemium edition, and
 * tries to create that named mutex with initial ownership.
 */
using GalroVik.FW.Events;
using GalroVik.RUI.Traductions;

using MyKernel.BI.BI.Classe;

using MyIdentity.BI.MyEditeur;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;

internal static partial class SingleInstanceGuard
{
    #region champs privés

    private static readonly Mutex mutex;

    private static readonly string MaitreOpportunNomPipeServeur;

    #endregion

    public static event EventHandler<EventArgs<List<string>>>? FichierOuvert;

    public static bool IsFirstInstance { get; }

    static SingleInstanceGuard()
    {
        MaitreOpportunNomPipeServeur = $"{Process.GetCurrentProcess().SessionId}_CyritiaCompteurInstance__";

        if (Editeur.IsEditeurFreemium)
        {
            MaitreOpportunNomPipeServeur = $"{MaitreOpportunNomPipeServeur}freemium";
        }

        // createdNew is true only when no mutex of that name existed yet, so a second launch in
        // the same session and edition gets false; the static field keeps the mutex held for the
        // life of the process.
        mutex = new Mutex(true, MaitreOpportunNomPipeServeur, out bool isFirstInstance);
        IsFirstInstance = isFirstInstance;
    }
}
