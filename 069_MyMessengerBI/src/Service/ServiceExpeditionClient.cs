/*
 * Client wrapper around an IExpeditionSimple service created through FabriqueExpeditionSimple.
 * Before each call it turns domain objects into persistent groups with
 * EnumEnregistrerArgs.Service, and it supplies the token given at construction. With a null
 * configuration no service exists; every member but Dispose then throws NullReferenceException.
 * Dispose closes the service.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service.Fabrique;
using MyMessenger.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MyMessenger.BI.Service;

public sealed class ServiceExpeditionClient : IDisposable
{
    #region Constructeurs

    public ServiceExpeditionClient(IServiceExpeditionCallBack callback, ConfigurationServeur configuration, Jeton jeton, bool isPourExpedition)
    {
        _Jeton = jeton;

        // With a null configuration no service is built, so the call below is skipped.
        if (configuration is not null)
        {
            InitialiserServiceConnecte(callback, configuration);
        }

        // The service is told the token and whether it is used for sending before any other call
        // is made.
        _ServiceExpedtion?.Initialiser(_Jeton, isPourExpedition);
    }

    #endregion
    #region Méthodes
    #region Publique

    #region Connexion

    /// <summary>
    /// Requires FabriqueExpeditionSimple.Initialiser to have run first.
    /// </summary>
    void InitialiserServiceConnecte(IServiceExpeditionCallBack callback, ConfigurationServeur configuration)
    {
        _ServiceExpedtion = FabriqueExpeditionSimple.Fabriquer(configuration, callback);
    }

    public void AbonnerEcouteur()
    {
        _ServiceExpedtion.AbonnerEcouteur();
    }

    public void Desabonner()
    {
        _ServiceExpedtion.Desabonner();
    }

    #endregion
    #region Expédition

    /// <summary>
    /// Passes fixed values for the parts this client does not supply: -1, empty binary groups, null
    /// and an empty string. Each call also passes a new Guid.
    /// </summary>
    public RetourAvecErreur<int> InitialiserExpedition(EnumParallelisation parallelisation, ServeurSMTP serveurSmtp, IdentifiantConnexion identifiantConnexion,
                                                       string cheminCenter, string launcherId, string schedulesId, string schedulesName, bool isAvecBOM)
    {
        return _ServiceExpedtion.InitialiserExpedition(-1, parallelisation, GroupePersistantBinaire.Empty, GroupePersistantBinaire.Empty, serveurSmtp.Enregistrer(EnumEnregistrerArgs.Service), identifiantConnexion.Enregistrer(EnumEnregistrerArgs.Service), cheminCenter, launcherId, schedulesId, schedulesName, null, string.Empty, isAvecBOM, _Jeton, Guid.NewGuid());
    }

    public RetourAvecErreur AjouterServeurFTP(ServeurFTP serveurFTP)
    {
        return _ServiceExpedtion.AjouterServeurFTP(serveurFTP.Enregistrer(EnumEnregistrerArgs.Service));
    }

    public RetourAvecErreur AjouterOneDrive(Drive oneDrive)
    {
        return _ServiceExpedtion.AjouterOneDrive(oneDrive.Enregistrer(EnumEnregistrerArgs.Service));
    }

    #region Connexion

    /// <summary>
    /// Test la connexion du <see cref="ServeurFTP"/> fournit en paramètre.
    /// </summary>
    /// <param name="serveur">Serveur FTP à tester.</param>
    public RetourWelcomeFTP TesterConnexion(ServeurFTP serveur)
    {
        return _ServiceExpedtion.TesterConnexionFTP(serveur.Enregistrer(EnumEnregistrerArgs.Service));
    }

    /// <summary>
    /// Liste le contenu d'un dossier FTP.
    /// </summary>
    public RetourAvecErreur<List<string>> ListDirectory(ServeurFTP serveur, string cheminDossier)
    {
        return _ServiceExpedtion.ListDirectoryFTP(serveur.Enregistrer(EnumEnregistrerArgs.Service), cheminDossier);
    }

    #endregion

    public RetourAvecErreur AjouterDiffusion(string nom, DiffusionLocal diffusion, List<string> parents, bool isSimulation)
    {
        return _ServiceExpedtion.AjouterDiffusion(nom, diffusion.Enregistrer(EnumEnregistrerArgs.Service), parents, isSimulation);
    }

    /// <summary>
    /// LancerAsync is called without waiting, so Lancer returns at once and whatever LancerAsync
    /// returns is dropped.
    /// </summary>
    public void Lancer(int idExpedition)
    {
        _ServiceExpedtion.LancerAsync(idExpedition);
    }

    /// <summary>
    /// The second argument is always null here, as in Reprendre and Annuler.
    /// </summary>
    public void Pause(int idExpedition)
    {
        _ServiceExpedtion.Pause(idExpedition, null);
    }

    public void Reprendre(int idExpedition)
    {
        _ServiceExpedtion.Reprendre(idExpedition, null);
    }

    public Task<RetourAvecErreur> Annuler(int idExpedition)
    {
        return _ServiceExpedtion.Annuler(idExpedition, null);
    }

    public RetourAvecErreur<List<int>> ExpeditionIdPrecedentes()
    {
        return _ServiceExpedtion.ExpeditionIdPrecedentes();
    }

    #endregion

    #region Analyse 

    /// <summary>
    /// The file is saved into a dictionary group keyed by its Cle, then sent in binary form along
    /// with the stored token and the cancellation token.
    /// </summary>
    public Task<RetourAvecListErreur<ScanInfoClasseur>> LancerAnalyseContenuFichier(string dossierDiffusion, FichierDiffused fichier, string identifiantLangue, bool isExport, IdentifiantConnexion identifiantConnexion, bool isCalculedModelesEtChampsUtilised, CancellationToken cancellationToken)
    {
        GroupePersistantDico groupeFichier = new(fichier.Cle);
        fichier.Enregistrer(groupeFichier, EnumEnregistrerArgs.Service);

        return _ServiceExpedtion.LancerAnalyseContenuFichier(dossierDiffusion, groupeFichier.ToGroupePersistantBinaire(), identifiantLangue, isExport, GroupePersistantBinaire.Empty, _Jeton, identifiantConnexion.Enregistrer(EnumEnregistrerArgs.Service), isCalculedModelesEtChampsUtilised, cancellationToken);
    }

    /// <summary>
    /// Uses the jeton parameter, not the token stored at construction.
    /// </summary>
    public RetourAvecListErreur<int> CompterNombreGrapheAvecProblemeDiffusion(string dossierDiffusion, string fichier, string identifiantLangue, GroupePersistantBinaire configuration, Jeton jeton)
    {
        return _ServiceExpedtion.CompterNombreGrapheAvecProblemeDiffusion(dossierDiffusion, fichier, identifiantLangue, configuration, jeton);
    }
    #endregion

    public void Dispose()
    {
        // Closes the underlying service; nothing is done when no service was built.
        _ServiceExpedtion?.Fermer();
    }

    #endregion
    #endregion
    #region Attributs

    /// <summary>
    /// Set once in the constructor; used for initialisation, sending and file analysis.
    /// </summary>
    private readonly Jeton               _Jeton;

    /// <summary>
    /// Stays null when the constructor received no configuration.
    /// </summary>
    private IExpeditionSimple            _ServiceExpedtion;

    #endregion
}
