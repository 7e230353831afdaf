using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyKernel.Engine.Moteur.Classe;

/// <summary>
/// API de gestion des lancements dâ€™ETl
/// </summary>
public interface IETLSimple
{
    /// <summary>
    /// PrÃ©parer la gestion de lâ€™ETL
    /// </summary>
    /// <param name="jeton">Jeton</param>
    void Initialiser(Jeton jeton);

    /// <summary>
    /// recupÃ©rer la version de la plateforme ETL
    /// </summary>
    /// <returns></returns>
    string GetVersion();

    /// <summary>
    /// abonner le service dâ€™Ã©coute
    /// </summary>
    /// <returns>retourne un message en cas dâ€™erreur.</returns>
    RetourAvecErreur AbonnerService();

    /// <summary>
    /// abonner au service dâ€™Ã©coute
    /// </summary>
    /// <returns>retourne un message en cas dâ€™erreur.</returns>
    Task<RetourAvecErreur> AbonnerEcouteur();

    /// <summary>
    /// se dÃ©sabonner du service dâ€™Ã©coute
    /// </summary>
    void Desabonner();

    /// <summary>
    /// supprimer la session
    /// </summary>
    void SupprimerSession();

    /// <summary>
    /// Initialiser un lancement dâ€™un ETL
    /// </summary>
    /// <param name="idETL">Id de lâ€™ETL du modÃ¨le Ã  rendre exÃ©cutable</param>
    /// <param name="recuperateur">Objet reprÃ©sentant les valeurs Ã  rentrer pour lâ€™utilisation du modÃ¨le.</param>
    /// <param name="parallelisation">ParamÃ©trage du degrÃ© de parallÃ©lisation (niveau de performance souhaitÃ©)</param>
    /// <param name="nomConfiguration">Nom de la Configuration lancÃ©e</param>
    /// <param name="gpConfiguration">ParamÃ©trage de configuration utilisÃ©</param>
    /// <param name="launcherId">ID du Launcher utilisÃ©</param>
    /// <param name="launcherName">Nom du launcher utilisÃ©</param>
    /// <param name="launcherMachine">Machine du lancement</param>
    /// <param name="programId">Identifiant de la configuration</param>
    /// <param name="programName">Nom de la configuration</param>
    /// <param name="schedulesId">Identifiant du dÃ©clenchement</param>
    /// <param name="schedulesName">Nom du dÃ©clenchement</param>
    /// <param name="schedulesStartDateTime">Date de dÃ©clenchement du dÃ©clenchement</param>
    /// <param name="cheminLogErreurSecondaire">Chemin de la log dâ€™erreur complÃ©mentaire</param>
    /// <param name="produit">Type de produit en cours</param>
    /// <param name="isAvecBOM">Oui, si on souhaite gÃ©rer les byte order marker</param>
    /// <param name="isSimulation">Oui, si on souhaite lancer une simulation</param>
    /// <param name="nbLigneALire">Nombre de ligne Ã  lire pour lâ€™Ã©chantillonnage</param>
    /// <param name="gpIdentifiantConnexion">Valeur des identifiants de connexions</param>
    /// <param name="isCreerTablesAVide">Oui, sâ€™il faut crÃ©er les TABLES Ã  VIDE (sans les FACTS)</param>
    /// <param name="dossierDestinationServeur">SHARE SAP BO oÃ¹ est stockÃ© lâ€™ETL quand il est lancÃ© depuis SAP BO,</param>
    /// <returns></returns>
    RetourAvecErreur<int> InitialiserETL(
        int idETL,
        RecuperateurValeurs recuperateur,
        EnumParallelisation parallelisation,
        string nomConfiguration,
        GroupePersistantBinaire gpConfiguration,
        string launcherId,
        string launcherName,
        string launcherMachine,
        string programId,
        string programName,
        string schedulesId,
        string schedulesName,
        DateTime? schedulesStartDateTime,
        string cheminLogErreurSecondaire,
        MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit,
        bool isAvecBOM,
        bool isSimulation,
        int nbLigneALire,
        GroupePersistantBinaire? gpIdentifiantConnexion,
        bool isCreerTablesAVide,
        string dossierDestinationServeur);

    /// <summary>
    /// ajouter un dossier (_rÃ©servÃ© BIZDEV_)
    /// </summary>
    /// <param name="gDossier">Valeur du dossier</param>
    /// <param name="idParent">Id du dossier parent</param>
    RetourAvecErreur AjouterDossier(GroupePersistantBinaire gDossier, String idParent);

    /// <summary>
    /// ajouter une connexion
    /// </summary>
    /// <param name="gConnexion">Valeur de la connexion</param>
    /// <param name="idParent">Id du parent de la connexion</param>
    RetourAvecErreur AjouterConnexion(GroupePersistantBinaire gConnexion, String idParent);

    /// <summary>
    /// ajouter une connexion webService
    /// </summary>
    /// <param name="gConnexionWebService">Valeur de la connexion WebService</param>
    /// <param name="idParent">Id du parent de la connexion</param>
    RetourAvecErreur AjouterConnexionWebService(GroupePersistantBinaire gConnexionWebService, String idParent);

    /// <summary>
    /// Ajouter un modÃ¨le EDD et ETL (_rÃ©servÃ© BIZDEV_)
    /// </summary>
    /// <remarks>Les tables temporaires des modÃ¨les doivent avoir le mÃªme nom que dans la Plateforme ETL. </remarks>
    /// <param name="idETL">ID de lâ€™ETL</param>
    /// <param name="nom">Nom du modÃ¨le</param>
    /// <param name="modele">EDD du modÃ¨le</param>
    /// <param name="idModele">ID du modÃ¨le</param>
    /// <param name="idConnexion">Id de la connexion utilisÃ© pour les tables temporaires</param>
    RetourAvecErreur AjouterModele(int idETL, String nom, GroupePersistantBinaire modele, String idModele, String idConnexion);

    /// <summary>
    /// Ajouter le paramÃ©trage OneDrive
    /// </summary>
    /// <param name="gOneDrive"></param>
    /// <returns></returns>
    RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire gOneDrive);

    /// <summary>
    /// PrÃ©parer lâ€™exÃ©cution de lâ€™ETL
    /// </summary>
    /// <param name="idModeleETL">Le calcul est prÃ©parÃ© pour les modÃ¨les ciblÃ©s par les ID fournis</param>
    /// <returns>Retourne lâ€™Ã©tat de chaque ModelETL sous la forme <b>nom du modÃ¨le => JetonEtatTraitement</b>.</returns>
    RetourAvecErreur<List<JetonEtatTraitement>> PreparerETL(IEnumerable<String> idModeleETL);

    /// <summary>
    /// Lance la mise Ã  jour de lâ€™index des TABLE|FACT dâ€™une connexion en fin de lancement
    /// </summary>
    /// <param name="idETL">ID de lâ€™ETL concernÃ©</param>
    RetourAvecErreur LancerMiseAJourIndex(int idETL);

    /// <summary>
    /// Lancer la gÃ©nÃ©ration apaisÃ©e de lâ€™information.
    /// </summary>
    /// <param name="idETL">ID de lâ€™ETL Ã  gÃ©nÃ©rer</param>
    Task<RetourAvecErreur> LancerETLAsync(int idETL);

    /// <summary>
    /// Lancer la mise en pause de lâ€™exÃ©cution
    /// </summary>
    /// <param name="idETL">ID de lâ€™ETL Ã  mettre en pause</param>
    Task<RetourAvecErreur> PauseETL(int idETL);

    /// <summary>
    /// Reprendre lâ€™exÃ©cution
    /// </summary>
    /// <param name="idETL">ID de lâ€™ETL Ã  reprendre</param>
    Task<RetourAvecErreur> ReprendreETL(int idETL);

    /// <summary>
    /// Annuler lâ€™exÃ©cution
    /// </summary>
    /// <param name="idETL">ID de lâ€™ETL Ã  annuler</param>
    /// <returns></returns>
    Task<RetourAvecErreur> AnnulerETL(int idETL);

    /// <summary>
    /// Savoir quelles opÃ©rations sont en cours
    /// </summary>
    RetourAvecErreur<OperationsEnCours?> IsOperationEnCours();

    /// <summary>
    /// Fermer les connexions ouvertes
    /// </summary>
    RetourAvecErreur Fermer();
}
