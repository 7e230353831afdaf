/*
 * Wraps a gRPC client for one secondary server, built from that server's host and port, and turns
 * its replies into result objects. Initialiser and TestConnexionRetour serialize the optional
 * principal server, send it, and catch every exception. They log it and return an error result
 * whose message names the secondary server and, when one was given, the principal.
 * GetDisponibilite passes the call straight through without any such handling.
 */
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.RPC.Client;

public sealed class ServiceRepartitionClient : IDisposable
{

    /// <summary>
    /// Kept so that error messages can name the secondary server's host and port.
    /// </summary>
    private readonly ServeurSecondaire _serveurSecondaire;
    private readonly RepartitionClient _serviceRepartitionClient;

    public ServiceRepartitionClient(ServeurSecondaire serveur)
    {
        _serveurSecondaire = serveur;
        GrpcChannel channel = GrpcChannel.ForAddress($"http://{serveur.Serveur}:{serveur.Port}");
        _serviceRepartitionClient = new RepartitionClient(channel);
    }


    public IRetourAvecErreur Initialiser(ServeurSecondaire? serveurPrincipal)
    {
        try
        {
            GroupePersistantBinaire gpServeurPrincipal = serveurPrincipal.Enregistrer();
            return _serviceRepartitionClient.Initialiser(gpServeurPrincipal);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            // The message depends only on whether a principal was given, not on which step threw.
            if (serveurPrincipal == null)
            {
                return new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, _serveurSecondaire.Serveur + ":" + _serveurSecondaire.Port));
            }
            return new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossibleXDepuisY, serveurPrincipal.Serveur + ":" + serveurPrincipal.Port, _serveurSecondaire.Serveur + ":" + _serveurSecondaire.Port));
        }
    }

    /// <summary>
    /// The error message names both servers, or only the secondary when serveurPrincipal is null
    /// and the call fails.
    /// </summary>
    public IRetourAvecErreur TestConnexionRetour(ServeurSecondaire? serveurPrincipal)
    {
        try
        {
            GroupePersistantBinaire gpServeurPrincipal = serveurPrincipal.Enregistrer();

            // A reply that is not a success is not returned as is; it is replaced by a new error
            // result built around the two-server message.
            RetourAvecErreur retour = _serviceRepartitionClient.TesterConnexionRetour(gpServeurPrincipal);
            return retour.IsOperationReussie ? retour : RetourAvecErreurHelper.CreateAvecErreur<string>(string.Empty, string.Format(Traduction.rs_ConnexionServeurImpossibleXDepuisY, serveurPrincipal.Serveur + ":" + serveurPrincipal.Port, _serveurSecondaire.Serveur + ":" + _serveurSecondaire.Port), null);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            if (serveurPrincipal == null)
            {
                return new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, _serveurSecondaire.Serveur + ":" + _serveurSecondaire.Port));
            }
            return new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossibleXDepuisY, serveurPrincipal.Serveur + ":" + serveurPrincipal.Port, _serveurSecondaire.Serveur + ":" + _serveurSecondaire.Port));
        }
    }


    public RetourAvecErreur<Disponibilite> GetDisponibilite()
    {
        // There is no try/catch here, so a failed call reaches the caller as an exception, unlike
        // the two methods above.
        return _serviceRepartitionClient.GetDisponibilite();
    }

    #region IDisposable support
    public void Dispose()
    {
    }
    #endregion
}
