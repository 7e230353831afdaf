using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceConsole;

/// <summary>
/// La parent correspond au projet, il s'agit de ce classe qui gère la communication entre le client et le serveur
/// </summary>
public sealed class ServiceConsoleClient : IDisposable
{
    /// <summary>
    /// Le lien de communication entre le serveur et le client
    /// </summary>
    private readonly IConsoleSimple rpcConsole;

    /// <summary>
    /// Construction d'un serveur RacineRPCClient (constructeur dédié en cas de SRP ou de test) 
    /// </summary>
    public ServiceConsoleClient(int port, bool isSSL, IServiceConsoleCallBack callback)
    {
        // Always targets the local machine whatever the caller wants.
        var config = new ConfigurationServeur("127.0.0.1");
        config.Port = port;
        // SSL is forced off here; the isSSL parameter is not used.
        config.IsSSL = false;
        rpcConsole = new ServiceConsoleGRPC(config, callback);
    }

    /// <summary>
    /// Construction d'un serveur BatchRPCClient
    /// </summary>
    public ServiceConsoleClient(IReadOnlyConfigurationServeur configurationServeur, IServiceConsoleCallBack callback)
    {
        rpcConsole = new ServiceConsoleGRPC(configurationServeur, callback);
    }

    /// <summary>
    /// Lancement du client qui permet à l'aide du protocole mise en place de contacter le serveur
    /// </summary>
    public void Initialiser()
    {
        rpcConsole.Initialiser();
    }

    /// <summary>
    /// Demande a la console de ce deconnecter
    /// </summary>
    public void Deconnecter()
    {
        // Disconnecting and disposing are the same operation, so calling both sends the disconnect
        // twice.
        Dispose();
    }

    /// <summary>
    /// Permet de savoir si le serveur est occupé
    /// </summary>
    public RetourAvecErreur<OperationsEnCours> IsOperationsEnCours()
    {
        return rpcConsole.IsOperationsEnCours();
    }

    /// <summary>
    /// Permet de demander au serveur d'arreter la réalisation de tâches en tentant de les annulés.
    /// </summary>
    public void ArreterOperations()
    {
        rpcConsole.ArreterOperations();
    }

    /// <summary>
    /// Permet de savoir si et combien d'utilisateurs sont connectés au serveur
    /// </summary>
    public RetourAvecErreur<OperationsEnCours> IsUtilisateurConnected()
    {
        return rpcConsole.IsUtilisateurConnected();
    }

    /// <summary>
    /// Permet de demander aux utilisateurs de se déconnecter.
    /// </summary>
    public void DemanderUtilisateurDeconnecter()
    {
        rpcConsole.DemanderUtilisateurDeconnecter();
    }

    /// <summary>
    /// Permet d'ajouter un projet
    /// </summary>
    public RetourAvecErreur AjouterProjet(string chemin, int? idCompte)
    {
        return rpcConsole.AjouterProjet(chemin, idCompte);
    }

    /// <summary>
    /// Permet de modifier le chemin d'un projet
    /// </summary>
    public RetourAvecErreur ModifierProjet(string nomProjet, string nouveauChemin)
    {
        return rpcConsole.ModifierProjet(nomProjet, nouveauChemin);
    }

    /// <summary>
    /// Permet de supprimer un projet
    /// </summary>
    public RetourAvecErreur SupprimerProjet(string nomProjet)
    {
        return rpcConsole.SupprimerProjet(nomProjet);
    }


    /// <summary>
    /// Permet de positionner le nombre de thread utilisé par ETL
    /// </summary>
    public RetourAvecErreur SetNbThreadsPourETL(int value)
    {
        return rpcConsole.SetNbThreadsPourETL(value);
    }

    /// <summary>
    /// Permet de positionner la mémoire maximal utilisé par ETL
    /// </summary>
    public RetourAvecErreur SetMaxAllowedMemory(int value)
    {
        return rpcConsole.SetMaxAllowedMemory(value);
    }

    /// <summary>
    /// Permet de positionner le chemin de référence du système
    /// </summary>
    public RetourAvecErreur SetCheminReferenceMySystem(string value)
    {
        return rpcConsole.SetCheminReferenceMySystem(value);
    }

    /// <summary>
    /// Permet de positionner le chemin de sauvegarde des log
    /// </summary>
    public RetourAvecErreur SetCheminJournalActivite(string value)
    {
        return rpcConsole.SetCheminJournalActivite(value);
    }

    /// <summary>
    /// Permet de positionner si le journal d'activité est activé ou non
    /// </summary>
    public RetourAvecErreur SetIsJournalActiviteActif(bool value)
    {
        return rpcConsole.SetIsJournalActiviteActif(value);
    }

    /// <summary>
    /// Permet de positionner l'adresse du serveur center
    /// </summary>
    public RetourAvecErreur SetAdresseServeurCenter(string value)
    {
        return rpcConsole.SetAdresseServeurCenter(value);
    }

    /// <summary>
    /// Permet de positionner l'adresse du serveur API
    /// </summary>
    public RetourAvecErreur SetAdresseServeurAPI(string value)
    {
        return rpcConsole.SetAdresseServeurAPI(value);
    }

    /// <summary>
    /// Permet de positionner l'adresse du serveur d'authentification
    /// </summary>
    public RetourAvecErreur SetAdresseServeurAuthentification(string value)
    {
        return rpcConsole.SetAdresseServeurAuthentification(value);
    }

    /// <summary>
    /// Permet de positionner la serveur pour le center
    /// </summary>
    public RetourAvecErreur SetServeurPourCenter(string value)
    {
        return rpcConsole.SetServeurPourCenter(value);
    }

    /// <summary>
    /// Permet de positionner le port pour le center
    /// </summary>
    public RetourAvecErreur SetPortPourCenter(int value)
    {
        return rpcConsole.SetPortPourCenter(value);
    }

    /// <summary>
    /// Permet de positionner si le center est en SSl ou non
    /// </summary>
    public RetourAvecErreur SetIsSSLPourCenter(bool value)
    {
        return rpcConsole.SetIsSSLPourCenter(value);
    }

    /// <summary>
    /// Permet de changer la langue des messages textes de communications aux utilisateurs 
    /// </summary>
    public RetourAvecErreur ChangerLangue(EnumLangue langue)
    {
        return rpcConsole.ChangerLangue(langue);
    }

    public string GetVersion()
    {
        return rpcConsole.GetVersion();
    }

    /// <summary>
    /// Permet de changer le port du serveur
    /// </summary>
    public RetourAvecErreur SetPort(int port)
    {
        return rpcConsole.SetPort(port);
    }

    /// <summary>
    /// Permet de changer les paramètres SSL du serveur
    /// </summary>
    public RetourAvecErreur SetSSL(bool isActif, string sujet, StoreName storeName)
    {
        var retour = rpcConsole.SetSSL(isActif, sujet, storeName);
        return retour;
    }

    /// <summary>
    /// Permet de changer le mode NFR du serveur
    /// </summary>
    public RetourAvecErreur SetIsNFR(bool isActif)
    {
        return rpcConsole.SetIsNFR(isActif);
    }

    /// <summary>
    /// Permet de récupérer la mode diagnostic du serveur
    /// </summary>
    public bool GetIsDiagnosticsActif()
    {
        return rpcConsole.GetIsDiagnosticsActif();
    }

    /// <summary>
    /// Permet de changer le mode diagnostic du serveur
    /// </summary>
    public void SetIsDiagnosticsActif(bool isActif)
    {
        rpcConsole.SetIsDiagnosticsActif(isActif);
    }


    /// <summary>
    /// Permet de récupérer la mode insertion des valeur en ETL
    /// </summary>
    public bool GetIsInsererValeurDansETL()
    {
        return rpcConsole.GetIsInsererValeurDansETL();
    }

    /// <summary>
    /// Permet de changer le mode insertion des valeur en ETL
    /// </summary>
    public void SetIsInsererValeurDansETL(bool isActif)
    {
        rpcConsole.SetIsInsererValeurDansETL(isActif);
    }




    public string GetObjetConstruitGC()
    {
        return rpcConsole.GetObjetConstruitGC();
    }

    public string GetObjetLibereGC()
    {
        return rpcConsole.GetObjetLibereGC();
    }

    public string GetObjetNonLibereGC()
    {
        return rpcConsole.GetObjetNonLibereGC();
    }

    public void ReinitialiserInstanceCompteurGC()
    {
        rpcConsole.ReinitialiserInstanceCompteurGC();
    }

    public string GetElementConstruitDisposable()
    {
        return rpcConsole.GetElementConstruitDisposable();
    }

    public string GetElementLibereDisposable()
    {
        return rpcConsole.GetElementLibereDisposable();
    }

    public string GetElementNonSupprimableDisposable()
    {
        return rpcConsole.GetElementNonSupprimableDisposable();
    }

    public void ReinitialiserInstanceCompteurDisposable()
    {
        rpcConsole.ReinitialiserInstanceCompteurDisposable();
    }

    public string GetDuree()
    {
        return rpcConsole.GetDuree();
    }

    public string GetNombreAppel()
    {
        return rpcConsole.GetNombreAppel();
    }



    public void ReinitialiserChronometreManager()
    {
        rpcConsole.ReinitialiserChronometreManager();
    }

    /// <summary>
    /// Permet d'appeler le GC
    /// </summary>
    public void GC()
    {
        rpcConsole.GC();
    }

    /// <summary>
    /// Permet de demander au serveur les derniers messages
    /// </summary>
    public string VoirMessages()
    {
        return rpcConsole.VoirMessages();
    }


    /// <summary>
    /// Permet de demander "l'effacement" des derniers messages
    /// </summary>
    public void ViderConsole()
    {
        rpcConsole.ViderConsole();
    }

    /// <summary>
    /// Permet d'ajouter un serveur secondaire (BD)
    /// </summary>
    public RetourAvecErreur AjouterServeur(ServeurSecondaire serveur)
    {
        // The secondary server is sent as its persisted group with values, the same form
        // GetServeurConnected reloads from.
        var groupe = serveur.Enregistrer(EnumEnregistrerArgs.AvecValeur);
        return rpcConsole.AjouterServeur(groupe);
    }

    /// <summary>
    /// Permet de retirer un serveur secondaire (BD)
    /// </summary>
    public RetourAvecErreur RetirerServeur(string serveur)
    {
        return rpcConsole.RetirerServeur(serveur);
    }

    /// <summary>
    /// Permet de faire certains test de validité sur le serveur demandé
    /// </summary>
    public RetourAvecErreur TesterServeurSecondaire(ServeurSecondaire serveur)
    {
        var groupe = serveur.Enregistrer(EnumEnregistrerArgs.AvecValeur);
        return rpcConsole.TesterServeurSecondaire(groupe);
    }

    /// <summary>
    /// Permet de récupérer les serveurs connectés
    /// </summary>
    public RetourAvecErreur<List<ServeurSecondaire>> GetServeurConnected()
    {
        var retour = rpcConsole.GetServeurConnected();
        // On failure the error is passed on retyped, without touching Retour.
        if (retour.IsOperationReussie == false)
        {
            return retour.ToRetour<List<ServeurSecondaire>>();
        }

        var groupe = retour.Retour.ToGroupePersistantList();
        var liste = new List<ServeurSecondaire>();
        // Entries that are not dictionaries are skipped silently, so the list can be shorter than
        // what the server sent.
        foreach (GroupePersistantDico valeur in groupe.OfType<GroupePersistantDico>())
        {
            var serveur = new ServeurSecondaire();
            serveur.Charger(valeur, EnumEnregistrerArgs.AvecValeur);
            liste.Add(serveur);
        }

        return new RetourAvecErreur<List<ServeurSecondaire>>(liste, true);
    }

    /// <summary>
    /// Permet de récupérer les serveurs secondaire
    /// </summary>
    public RetourAvecErreur<List<(ServeurSecondaire serveur, bool isConnected)>> GetServeurSecondaires()
    {
        var retour = rpcConsole.GetServeurSecondaires();
        if (retour.IsOperationReussie == false)
        {
            return retour.ToRetour<List<(ServeurSecondaire, bool)>>();
        }

        var groupe = retour.Retour.ToGroupePersistantList();
        var liste = new List<(ServeurSecondaire serveur, bool isConnected)>();
        // Entries that are not dictionaries are skipped, as in GetServeurConnected.
        foreach (GroupePersistantDico valeur in groupe.OfType<GroupePersistantDico>())
        {
            var serveur = new ServeurSecondaire();
            serveur.Charger(valeur, EnumEnregistrerArgs.AvecValeur);

            // The connection flag is stored inside the same dictionary; it is read and removed
            // after Charger so it is not treated as a server property.
            var isConnected = valeur.GetProprieteAndRemove<bool>(ServeurSecondaire.KEY_METHODE_CALLBACK_ISCONNECTED);

            liste.Add((serveur, isConnected));
        }

        return new RetourAvecErreur<List<(ServeurSecondaire serveur, bool isConnected)>>(liste, true);
    }



    /// <summary>
    /// Permet de faire certains test de validité sur le center
    /// </summary>
    public async Task<RetourAvecErreur> TesterServeurCenter()
    {
        return await rpcConsole.TesterServeurCenter();
    }

    /// <summary>
    /// Permet de faire certains test de validité sur le serveur API
    /// </summary>
    public async Task<RetourAvecErreur> TesterServeurAPI()
    {
        return await rpcConsole.TesterServeurAPI();
    }

    /// <summary>
    /// Permet de faire certains test de validité sur le serveur d'authentification
    /// </summary>
    public async Task<RetourAvecErreur> TesterServeurAuthentification()
    {
        return await rpcConsole.TesterServeurAuthentification();
    }


    /// <summary>
    /// Only asks the connection to disconnect; the same object is not reconnected afterwards by
    /// this class.
    /// </summary>
    public void Dispose()
    {
        rpcConsole.Deconnecter();
    }

    /// <summary>
    /// Permet de récupérer la liste des logs activable
    /// </summary>
    public RetourAvecErreur<List<LogActivable>> GetListeDeLogActivable()
    {
        return rpcConsole.GetListeDeLogActivable();
    }

    /// <summary>
    /// Permet de demander de modifier les paramètres d'un log activable
    /// </summary>
    public RetourAvecErreur EnregistrerLogActivable(LogActivable logActivable)
    {
        return rpcConsole.EnregistrerLogActivable(logActivable);
    }
}
