using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client;

/// <summary>
/// The secondary servers that the ETL runs are spread over, as ControleurETL asks for them: those that the server's
/// configuration names (ManagerProjetServer), each reached through its repartition client; with none, or none that
/// answers, a run stays on this server.
/// </summary>
internal static partial class SecondaryServerPool
{
    private static void LoadServeurSecondaire()
    {
        List<ServeurSecondaire> serveurs = new MyKernel.Server.ManagerProjetServer(EnumProduit.Server).ServeursSecondaires;
        lock (_ServiceRepartitionsClient_LockObject)
        {
            foreach (ServeurSecondaire serveur in serveurs.Where(s => !_ServiceRepartitionsClient.Any(c => c.Item2.IsEgaleA(s))))
            {
                _ServiceRepartitionsClient.Add((new ServiceRepartitionClient(serveur), serveur));
            }
        }
    }

    /// <summary>The runs are spread when at least one secondary server is configured.</summary>
    internal static void AddEventHandlerConnectionStateChanged(System.EventHandler<ConnectionStateChangedEventArgs> handler) { _MyEventDisponibiliteServeur += handler; }

    internal static void RemoveEventHandlerConnectionStateChanged(System.EventHandler<ConnectionStateChangedEventArgs> handler) { _MyEventDisponibiliteServeur -= handler; }

    internal static void AddEventHandlerMessage(System.EventHandler<GalroVik.FW.Events.MessageEventArgs> handler) { _DispatcheMessageWCF += handler; }

    internal static void RemoveEventHandlerMessage(System.EventHandler<GalroVik.FW.Events.MessageEventArgs> handler) { _DispatcheMessageWCF -= handler; }

    /// <summary>
    /// The pool takes the server that the console added to the list.
    /// </summary>
    internal static MyException.FW.Classe.RetourAvecErreur OnServeurSecondaireAjoute(ServeurSecondaire serveur)
    {
        lock (_ServiceRepartitionsClient_LockObject)
        {
            if (!_ServiceRepartitionsClient.Any(c => c.Item2.IsEgaleA(serveur)))
                _ServiceRepartitionsClient.Add((new ServiceRepartitionClient(serveur), serveur));
        }
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    internal static MyException.FW.Classe.RetourAvecErreur OnServeurSecondaireRetire(ServeurSecondaire serveur)
    {
        lock (_ServiceRepartitionsClient_LockObject)
            _ServiceRepartitionsClient.RemoveAll(c => c.Item2.IsEgaleA(serveur));
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    internal static IReadOnlyList<ServeurSecondaire> GetInstancesInstanciees()
    {
        lock (_ServiceRepartitionsClient_LockObject)
            return _ServiceRepartitionsClient.Select(c => c.Item2).ToList();
    }

    internal static bool EstPartitionnementActif()
    {
        lock (_ServiceRepartitionsClient_LockObject)
        {
            return _ServiceRepartitionsClient.Count > 0;
        }
    }

    /// <summary>
    /// The server of a new run: the secondary server with the most free CPU among those that answer (false, its
    /// client, the server), or this server (true, no client, the main server).
    /// </summary>
    internal static (bool, ServiceRepartitionClient, ServeurSecondaire) ObtenirServeur()
    {
        lock (_ServiceRepartitionsClient_LockObject)
        {
            (ServiceRepartitionClient client, ServeurSecondaire serveur, float cpu) meilleur = default;
            foreach ((ServiceRepartitionClient client, ServeurSecondaire serveur) in _ServiceRepartitionsClient)
            {
                var disponibilite = client.GetDisponibilite();
                if (disponibilite.IsOperationReussie && (meilleur.client == null || disponibilite.Retour.CPUDisponible > meilleur.cpu))
                {
                    meilleur = (client, serveur, disponibilite.Retour.CPUDisponible);
                }
            }
            return meilleur.client == null ? (true, null, _ServeurPrincipal) : (false, meilleur.client, meilleur.serveur);
        }
    }
}
