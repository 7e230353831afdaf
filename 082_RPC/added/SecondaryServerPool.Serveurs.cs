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
