/*
 * Holds the static state for secondary servers: the main server, the list of distribution clients
 * paired with their server, and handlers for availability changes and messages.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client;
using MyTask = System.Threading.Tasks.Task;

/// <summary>
/// Serveur RPC
/// </summary>
internal static partial class SecondaryServerPool 
{
    #region Fields

    private static ServeurSecondaire _ServeurPrincipal;
    /// <summary>
    /// Each entry pairs a distribution client with the secondary server it talks to.
    /// </summary>
    private static readonly List<(ServiceRepartitionClient, ServeurSecondaire)> _ServiceRepartitionsClient = new List<(ServiceRepartitionClient, ServeurSecondaire)>();
	private readonly static object _ServiceRepartitionsClient_LockObject = new object();
    private static EventHandler<ConnectionStateChangedEventArgs> _MyEventDisponibiliteServeur;
    private static EventHandler<GalroVik.FW.Events.MessageEventArgs> _DispatcheMessageWCF;

    #endregion Fields

    #region Servers

    #region Create Server

    /// <summary>
    /// Runs LoadServeurSecondaire on the thread pool.
    /// </summary>
    private async static void LoadServeurSecondaireAsync()
    {
        await MyTask.Run(LoadServeurSecondaire);
    }

    #endregion

    #endregion
}
