/*
 * Keeps a process-wide record of the commands running on this server, keyed by command line, and
 * can report or end them. The stop and listing methods each copy what they need while holding the
 * table's lock and then work on that copy. Killing processes therefore happens outside the lock.
 * The class also holds a message event that other code subscribes to and unsubscribes from.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyServer.Service.Classe;
using System;
using System.Collections.Generic;
using LigneCommande = MyKernel.BI.BI.Classe.LigneCommande;

/// <summary>
/// Serveur RPC
/// </summary>
static class CommandCallBackRegistry
{
    #region fields

    private static EventHandler<GalroVik.FW.Events.MessageEventArgs> _DispatcheMessageWCF;
    private readonly static object _LockObjectInstance = new object();
    /// <summary>
    /// Running commands mapped to their process details; read only while holding the lock on the
    /// next field.
    /// </summary>
    private static readonly Dictionary<LigneCommande, RunningProcessInfo> _ServiceCPUCommandesLocal = new Dictionary<LigneCommande, RunningProcessInfo>();
    private static readonly object _ServiceCPUCommandesLocalLockInstance = new object();
    /// <summary>
    /// Weak references, so this list alone does not keep a callback object alive.
    /// </summary>
    private static readonly List<WeakReference<IServiceCommandeCallBack>> _ServiceCommandeCallBacks = new List<WeakReference<IServiceCommandeCallBack>>();

    #endregion fields

    /// <summary>
    /// Delegate combination: adding the same handler twice means it is called twice.
    /// </summary>
    internal static void AddEventHandlerMessage(EventHandler<GalroVik.FW.Events.MessageEventArgs> handler) { _DispatcheMessageWCF += handler; }

    internal static void RemoveEventHandlerMessage(EventHandler<GalroVik.FW.Events.MessageEventArgs> handler) { _DispatcheMessageWCF -= handler; }

    /// <summary>
    /// Ends the processes of the commands running on this server.
    /// </summary>
    internal static MyException.FW.Classe.RetourAvecErreur ArreterOperations()
    {
        // The snapshot lets processes be killed without holding the lock.
        List<RunningProcessInfo> processus;
        lock (_ServiceCPUCommandesLocalLockInstance)
            processus = _ServiceCPUCommandesLocal.Values.ToList();
        // Passing true ends each process's whole tree of child processes; entries with a null
        // process are skipped.
        processus.ForEach(x => x.Process?.Kill(true));
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    /// <summary>The commands running on this server.</summary>
    internal static MyKernel.BI.Service.OperationsEnCours IsOperationsEnCours()
    {
        List<MyKernel.BI.Service.TacheEnCours> taches;
        lock (_ServiceCPUCommandesLocalLockInstance)
        {
            // Each running command becomes a task of type Commande in state EnCours, with the
            // command's identifier passed for both identifier arguments.
            taches = _ServiceCPUCommandesLocal.Select(item => new MyKernel.BI.Service.TacheEnCours(item.Value.Jeton, item.Value.IdProg, item.Key.Nom, item.Value.Lancement, MyKernel.BI.Service.EnumTypeTache.Commande, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnCours, -1, item.Key.Identifiant, item.Key.Identifiant)).ToList();
        }
        // An empty table gives the shared AucuneOperations value rather than a new empty result.
        return taches.Count == 0 ? MyKernel.BI.Service.OperationsEnCours.AucuneOperations : new MyKernel.BI.Service.OperationsEnCours(string.Empty, taches);
    }
}
