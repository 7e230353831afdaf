/*
 * Prepares and starts an ETL run through an IETLSimple service. Preparer loads the selected models
 * and the data-warehouse connection, then fills a value retriever with correspondence tables and
 * attributes. It works out which models and folders must be sent and refreshes OAuth2 tokens for
 * web-service datasources. It then initialises the ETL on the service, pushes folders, connections
 * and models, and asks the service to prepare processing tokens for the selected model ids.
 * PreparerMiseAJourIndex follows a shorter path with no retriever filling, dependency expansion or
 * token refresh. Every step stops at the first failed result and returns it to the caller.
 */
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Requeteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.Engine.Moteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClasseSystemUtilisateur = MyKernel.BI.Securite.Classe.Utilisateur;

namespace MyETL.Engine.Moteur;

/// <summary>
/// Has no fields: each public method creates its own lists and group and passes them to the private
/// helpers, which fill them in place.
/// </summary>
public static class LanceurETL
{
    /// <summary>
    /// Returns the version given back by InitialiserETL (Item1) and the service's processing tokens
    /// (Item2). The order of steps matters: models must be loaded by ChargerDependances before
    /// their formulas and correspondence tables are built. getConfiguration runs only after the
    /// token refresh has succeeded. Service calls already made when a later step fails are not
    /// undone here.
    /// </summary>
    public static RetourAvecErreur<Tuple<int, List<JetonEtatTraitement>>> Preparer(Projet projet, IEnumerable<Modele> modelesSelected, SourceProjetBase provider, IETLSimple service, bool isSimulation, int nbLigneALire, EnumParallelisation parallelisation, ConnexionBaseDeDonnee connexionDW, string launcherId,
                                                                                   string programId, string programName, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, Jeton jeton, Func<(int versionBDD, GroupePersistantBinaire binaire)> getConfiguration, bool isCreerTableAVide)
    {
        List<Modele> modeles = [];
        // Receives the connection identifier written by ChargerDependances and is sent to
        // InitialiserETL in binary form.
        GroupePersistantDico groupeResultQuery = new(ConfigurationETLHelper.ClefResultQuery);

        IRetourAvecErreur result = ChargerDependances(modelesSelected, provider, connexionDW, modeles, groupeResultQuery);
        if (!result.IsOperationReussie)
        {
            return result.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        RecuperateurValeurs recuperateurValeur = new();
        // Must run before InitialiserETL, which receives this retriever with its correspondence
        // tables and attribute values already filled.
        RemplirRecuperateurValeurs(provider, modeles, recuperateurValeur);

        // Only the service subscription is made here; unlike PreparerMiseAJourIndex,
        // AbonnerEcouteur is not called.
        service.AbonnerService();

        List<string> modelesIds = [];
        // The DW connection is placed first, so EnvoyerDossiersModelesMetaDonnees sends it before
        // any model's parent folders.
        List<Dossier> dossiers = [connexionDW];
        List<Modele> modelesToSend = [];
        // After this call, modelesIds holds only the loaded selected models. modelesToSend also
        // contains their quality models and the source models of consolidation tables.
        InitialiserMetaDonneesToSend(provider, programName, modeles, recuperateurValeur, dossiers, modelesToSend, modelesIds);

        // Runs after modelesToSend is complete because it only looks at file datasources in that
        // list, including dependency models.
        IRetourAvecErreur retourReferentielTechnique = ChargerTableReferentielTechnique(projet, provider, modelesToSend);
        if (!retourReferentielTechnique.IsOperationReussie)
        {
            return retourReferentielTechnique.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        (int versionBDD, GroupePersistantBinaire binaire) = getConfiguration();

        // The versionBDD read from the configuration is passed in. The int returned by this call
        // replaces it, and that replacement is what later goes to AjouterModele and back to the
        // caller.
        RetourAvecErreur<int> retourETL = service.InitialiserETL(versionBDD, recuperateurValeur, parallelisation, provider.Nom, binaire, launcherId, jeton.NomUtilisateur, jeton.Machine, programId,
                    programName, schedulesId, schedulesName, schedulesStartDateTime, cheminLogErreurSecondaire, jeton.Produit, projet.IsCSVBOM, isSimulation,
                    nbLigneALire, groupeResultQuery.ToGroupePersistantBinaire(), isCreerTableAVide, projet.DossierDestinationServeur);
        if (!retourETL.IsOperationReussie)
        {
            return retourETL.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }
        // From here on versionBDD is the service's value, not the one from getConfiguration.
        versionBDD = retourETL.Retour;
        IRetourAvecErreur retourDossiersModelesMetaDonnees = EnvoyerDossiersModelesMetaDonnees(provider, service, versionBDD, dossiers, modelesToSend);
        if (!retourDossiersModelesMetaDonnees.IsOperationReussie)
        {
            return retourDossiersModelesMetaDonnees.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        // Only modelesIds is passed. Models added only as quality or source dependencies are
        // therefore sent as metadata but not named in this call.
        RetourAvecErreur<List<JetonEtatTraitement>> retourPreparerETL = service.PreparerETL(modelesIds);
        if (!retourPreparerETL.IsOperationReussie)
        {
            return retourPreparerETL.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        List<JetonEtatTraitement> jetonsIds = retourPreparerETL.Retour;

        return RetourAvecErreurHelper.Create(Tuple.Create(versionBDD, jetonsIds));
    }

    /// <summary>
    /// For each datasource file model whose parent web-service connection uses OAuth2, fetches
    /// fresh tokens and stores them on the connection. config is null when the provider is not a
    /// SourceProjetClient. The project's token store is updated and saved only when a new,
    /// different refresh token comes back. The first failing initialisation, token request or save
    /// is returned as is.
    /// </summary>
    private static IRetourAvecErreur ChargerTableReferentielTechnique(Projet projet, SourceProjetBase provider, IReadOnlyList<Modele> modelesToSend)
    {
        ConfigurationServeur? config = (provider as SourceProjetClient)?.Configuration;

        foreach (ModeleFichier modele in modelesToSend.OfType<ModeleFichier>().Where(x => x.IsDatasource))
        {
            ConnexionWebService connexionWebService = modele.GetConnexionWebServiceParent();
            if (connexionWebService.TypeAuthentification == EnumTypeAuthentification.OAuth2)
            {
                // An empty field list is enough here, because the request is only initialised for
                // configuration and then used to obtain tokens.
                ParametreRequeteurWebService parametreRequeteur = new(modele, new List<Champ>());
                using RequeteurClientWebService requeteurClient = new(config);
                RetourAvecErreur initialisation = requeteurClient.InitialiserRequetePourConfiguration(parametreRequeteur);
                if (!initialisation.IsOperationReussie)
                {
                    return initialisation;
                }
                RetourAvecErreur<TokenOAuth> tokenResult = requeteurClient.GetTokensOAuth2();
                if (!tokenResult.IsOperationReussie)
                {
                    return tokenResult;
                }
                // The access token is always overwritten. Example: if the server returns the same
                // refresh token, only Token changes, TokenType stays as it was and nothing is
                // saved.
                connexionWebService.TokenOAuth.Token = tokenResult.Retour.Token;
                if (!string.IsNullOrEmpty(tokenResult.Retour.RefreshToken) && connexionWebService.TokenOAuth.RefreshToken != tokenResult.Retour.RefreshToken)
                {
                    connexionWebService.TokenOAuth.RefreshToken = tokenResult.Retour.RefreshToken;
                    connexionWebService.TokenOAuth.TokenType = tokenResult.Retour.TokenType;

                    // The matching token in the project's collection is looked up by identifier
                    // and updated, so that EnregistrerConfigsOAuth persists the new values.
                    TokenOAuth token = (TokenOAuth)projet.Tokens.GetByIdentifiant(connexionWebService.TokenOAuth.Identifiant);
                    token.RefreshToken = tokenResult.Retour.RefreshToken;
                    token.Token = tokenResult.Retour.Token;
                    RetourAvecErreur save = ((PersistanceMySystemClientProgramation)provider.GetPersistance()).EnregistrerConfigsOAuth(projet);
                    if (!save.IsOperationReussie)
                    {
                        return save;
                    }
                }
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Differs from Preparer in several ways. It also subscribes the listener and calls
    /// InitialiserETL before any metadata is built, passing -1, a default binary and false for
    /// empty-table creation. The retriever stays empty, and only the selected models are sent, in
    /// load order, with no quality or source models and no token refresh.
    /// </summary>
    public static RetourAvecErreur<Tuple<int, List<JetonEtatTraitement>>> PreparerMiseAJourIndex(IEnumerable<Modele> modelesSelected, SourceProjetBase provider, IETLSimple service, bool isSimulation, int nbLigneALire, EnumParallelisation parallelisation, ConnexionBaseDeDonnee connexionDW, string launcherId,
                                                                                                 string programId, string programName, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, Jeton jeton, string cheminDossierServeur)
    {
        List<Modele> modeles = [];
        GroupePersistantDico groupeResultQuery = new(ConfigurationETLHelper.ClefResultQuery);
        RecuperateurValeurs recuperateurValeur = new();

        IRetourAvecErreur result = ChargerDependances(modelesSelected, provider, connexionDW, modeles, groupeResultQuery);
        if (!result.IsOperationReussie)
        {
            return result.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        service.AbonnerService();
        service.AbonnerEcouteur();

        // -1 and default replace the version and configuration binary that Preparer obtains from
        // getConfiguration.
        RetourAvecErreur<int> retourETL = service.InitialiserETL(-1, recuperateurValeur, parallelisation, provider.Nom, default, launcherId, jeton.NomUtilisateur, jeton.Machine, programId,
                    programName, schedulesId, schedulesName, schedulesStartDateTime, cheminLogErreurSecondaire, jeton.Produit, provider.GetProjet().IsCSVBOM, isSimulation,
                    nbLigneALire, groupeResultQuery.ToGroupePersistantBinaire(), false, cheminDossierServeur);
        if (!retourETL.IsOperationReussie)
        {
            return retourETL.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }
        int versionBDD = retourETL.Retour;

        List<string> modelesIds = [];
        List<Dossier> dossiers = [connexionDW];
        List<Modele> modelesToSend = [];
        // Every loaded model lands once in both modelesIds and modelesToSend, so here the two
        // lists match.
        foreach (Modele modele in modeles)
        {
            if (!modelesToSend.Contains(modele))
            {
                modelesIds.Add(modele.Identifiant);
                modelesToSend.Add(modele);
            }
            // Parent folders are appended in the order GetParentsOrdoned gives, skipping any
            // already listed, so a folder shared by several models is sent once.
            foreach (Dossier dossier in modele.GetParentsOrdoned())
            {
                if (!dossiers.Contains(dossier))
                {
                    dossiers.Add(dossier);
                }
            }
        }

        IRetourAvecErreur retourDossiersModelesMetaDonnees = EnvoyerDossiersModelesMetaDonnees(provider, service, versionBDD, dossiers, modelesToSend);
        if (!retourDossiersModelesMetaDonnees.IsOperationReussie)
        {
            return retourDossiersModelesMetaDonnees.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        RetourAvecErreur<List<JetonEtatTraitement>> retourPreparerETL = service.PreparerETL(modelesIds);
        if (!retourPreparerETL.IsOperationReussie)
        {
            return retourPreparerETL.ToRetour<Tuple<int, List<JetonEtatTraitement>>>();
        }

        List<JetonEtatTraitement> jetonsIds = retourPreparerETL.Retour;

        return RetourAvecErreurHelper.Create(Tuple.Create(versionBDD, jetonsIds));
    }

    /// <summary>
    /// Walks the models by the rank from CalculateurRangModele. For each model it adds, in order,
    /// its unsent quality models, then source models of consolidation tables not queried from the
    /// DW, then the model itself. Dependencies therefore come before the model that uses them in
    /// modelesToSend. Example: consolidation model A with a table fed by B gives [quality models of
    /// A, B, A]. Only selected models reach modelesIds.
    /// </summary>
    private static void InitialiserMetaDonneesToSend(SourceProjetBase provider, string programName, IReadOnlyCollection<Modele> modeles, RecuperateurValeurs recuperateurValeur, List<Dossier> dossiers, List<Modele> modelesToSend, ICollection<string> modelesIds)
    {
        CalculateurRangModele calculateurRang = new(modeles);

        foreach (Modele modele in modeles.OrderBy(x => calculateurRang.GetRang(x)))
        {
            // A quality model shared by several models is prepared only once, because the Contains
            // check skips it after its first addition.
            foreach (Modele modeleQualite in modele.GetModeleChampQualite(provider))
            {
                if (!modelesToSend.Contains(modeleQualite))
                {
                    // Formulas must be generated before the field tree is read and correspondence
                    // tables are filled and assigned for the quality model.
                    ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(modeleQualite);
                    List<Champ> champsQualite = ChampHelper.EnumererArbreChamp(modeleQualite.ChampDestinations).OfType<Champ>().ToList();
                    RecuperateurValeursTablesDeCorrespondancesInitialisationHelper.RemplirTableDeCorrespondances(recuperateurValeur, champsQualite, modeleQualite.FiltreWhere, modeleQualite.FiltreHaving);
                    RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(recuperateurValeur, modeleQualite.FiltreWhere, modeleQualite.FiltreHaving, champsQualite);
                    modelesToSend.Add(modeleQualite);
                    foreach (Dossier dossier in modeleQualite.GetParentsOrdoned())
                    {
                        if (!dossiers.Contains(dossier))
                        {
                            dossiers.Add(dossier);
                        }
                    }
                }
            }

            // Runs once per outer model over every table in the retriever, so tables loaded
            // earlier, including in RemplirRecuperateurValeurs, are passed to
            // ChargerTableCorrespondance again.
            foreach (TableCorrespondance tableCorrespondance in recuperateurValeur.ReadOnlyTablesCorrespondance)
            {
                provider.GetPersistance().ChargerTableCorrespondance(tableCorrespondance, null);
            }

            if (modele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.CSV)
            {
                DestinationETLCSV destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;
                if (destinationCSV.GestionFichierExistant == EnumFichierExistant.Deplacer)
                {
                    // The old-file path is resolved with the current time at preparation, not when
                    // the run executes.
                    destinationCSV.PathAncienFichierExecution = EnumVariablesHelper.TraiterChaineCheminCSVAvecVariables(destinationCSV.PathAncienFichier, DateTime.Now, true);
                }
            }

            if (modele.GetTypeModele() == EnumTypeModele.Conso)
            {
                // Only tables for which IsRequeterDW is false pull their source model into the
                // send lists. Their source folders are added as well, but their ids are not added
                // to modelesIds.
                foreach (TableDW table in modele.Tables.OfType<TableDW>().Where(x => !((ModeleConso)modele).IsRequeterDW(x)))
                {
                    if (!modelesToSend.Contains(table.ModeleSource))
                    {
                        modelesToSend.Add(table.ModeleSource);
                    }
                    foreach (Dossier dossier in table.ModeleSource.GetParentsOrdoned())
                    {
                        if (!dossiers.Contains(dossier))
                        {
                            dossiers.Add(dossier);
                        }
                    }
                }
            }

            if (!modelesIds.Contains(modele.Identifiant))
            {
                modelesIds.Add(modele.Identifiant);
            }
            if (!modelesToSend.Contains(modele))
            {
                modelesToSend.Add(modele);
            }
            foreach (Dossier dossier in modele.GetParentsOrdoned())
            {
                if (!dossiers.Contains(dossier))
                {
                    dossiers.Add(dossier);
                }
            }
        }
    }

    /// <summary>
    /// For each model it generates destination and filter formulas. For consolidation tables not
    /// queried from the DW, it also loads and prepares the source model. It then fills
    /// correspondence tables and user attribute values from the model's fields and WHERE/HAVING
    /// filters. Once all models are done, every collected correspondence table is loaded from
    /// persistence.
    /// </summary>
    private static void RemplirRecuperateurValeurs(SourceProjetBase provider, IEnumerable<Modele> modeles, RecuperateurValeurs recuperateurValeur)
    {
        foreach (Modele modele in modeles)
        {
            ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(modele);

            if (modele.GetTypeModele() == EnumTypeModele.Conso)
            {
                foreach (TableDW table in modele.Tables.OfType<TableDW>())
                {
                    if (!((ModeleConso)modele).IsRequeterDW(table))
                    {
                        // The source model must be loaded before its formulas are generated and
                        // its fields enumerated.
                        provider.ChargerModeleEtConnexion(table.ModeleSource, false);
                        ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(table.ModeleSource);
                        List<Champ> champsSource = ChampHelper.EnumererArbreChamp(table.ModeleSource.ChampDestinations).OfType<Champ>().ToList();
                        RecuperateurValeursTablesDeCorrespondancesInitialisationHelper.RemplirTableDeCorrespondances(recuperateurValeur, champsSource, table.ModeleSource.FiltreWhere, table.ModeleSource.FiltreHaving);
                        RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(recuperateurValeur, table.ModeleSource.FiltreWhere, table.ModeleSource.FiltreHaving, champsSource);
                    }
                }
            }

            List<Champ> champs = ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().ToList();
            // Tables are registered in the retriever first, then assigned to the fields and
            // filters that use them; the attribute helpers below follow the same fill-then-assign
            // order.
            RecuperateurValeursTablesDeCorrespondancesInitialisationHelper.RemplirTableDeCorrespondances(recuperateurValeur, champs, modele.FiltreWhere, modele.FiltreHaving);
            RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(recuperateurValeur, modele.FiltreWhere, modele.FiltreHaving, champs);

            // null when the provider is not a SourceProjetClient; the attribute helper then
            // receives no logged user.
            ClasseSystemUtilisateur? utilisateur = (provider as SourceProjetClient)?.UtilisateurLogged;
            RecuperateurValeursAttributsInitialisationHelper.RemplirRecuperateurValeursAttributs(recuperateurValeur, utilisateur, champs, modele.FiltreWhere, modele.FiltreHaving);
            RecuperateurValeursAttributsUtilisationHelper.AffecterValeursAttributs(recuperateurValeur, modele.FiltreWhere, modele.FiltreHaving, champs);
        }

        foreach (TableCorrespondance tableCorrespondance in recuperateurValeur.ReadOnlyTablesCorrespondance)
        {
            provider.GetPersistance().ChargerTableCorrespondance(tableCorrespondance, null);
        }
    }

    /// <summary>
    /// Sends every folder first, then every model, stopping at the first failed service call. A
    /// database or web-service connection is sent twice: first through its connection-specific
    /// call, then again as a plain folder. Each object is written in full into a group keyed by its
    /// Cle and sent in binary form. The parent identifier is null for objects without a parent.
    /// </summary>
    private static IRetourAvecErreur EnvoyerDossiersModelesMetaDonnees(SourceProjetBase provider, IETLSimple service, int versionBDD, IEnumerable<Dossier> dossiers, IEnumerable<Modele> modeles)
    {
        foreach (Dossier dossier in dossiers)
        {
            string? identifiantParent = dossier.Parent?.Identifiant;

            if (dossier is ConnexionBaseDeDonnee connexionBaseDeDonnee)
            {
                GroupePersistantDico groupeConnexion = new(connexionBaseDeDonnee.Cle);
                connexionBaseDeDonnee.Enregistrer(groupeConnexion, EnumEnregistrerArgs.Complet);
                RetourAvecErreur retourConnexion = service.AjouterConnexion(groupeConnexion.ToGroupePersistantBinaire(), identifiantParent);
                if (!retourConnexion.IsOperationReussie)
                {
                    return retourConnexion;
                }
            }
            else if (dossier is ConnexionWebService connexionWebService)
            {
                GroupePersistantDico groupeConnexionWebService = new(connexionWebService.Cle);
                connexionWebService.Enregistrer(groupeConnexionWebService, EnumEnregistrerArgs.Complet);
                RetourAvecErreur retourConnexionWebService = service.AjouterConnexionWebService(groupeConnexionWebService.ToGroupePersistantBinaire(), identifiantParent);
                if (!retourConnexionWebService.IsOperationReussie)
                {
                    return retourConnexionWebService;
                }
            }

            GroupePersistantDico groupeDossier = new(dossier.Cle);
            dossier.Enregistrer(groupeDossier, EnumEnregistrerArgs.Complet);
            RetourAvecErreur retourDossier = service.AjouterDossier(groupeDossier.ToGroupePersistantBinaire(), identifiantParent);
            if (!retourDossier.IsOperationReussie)
            {
                return retourDossier;
            }
        }

        foreach (Modele modele in modeles)
        {
            GroupePersistantDico groupeModele = new(modele.Cle);
            modele.Enregistrer(groupeModele, EnumEnregistrerArgs.Complet);
            string? identifiantDossier = modele.Parent?.Identifiant;
            // versionBDD is the value returned by InitialiserETL, passed with each model.
            RetourAvecErreur retourModele = service.AjouterModele(versionBDD, modele.Nom, groupeModele.ToGroupePersistantBinaire(), modele.Identifiant, identifiantDossier);
            if (!retourModele.IsOperationReussie)
            {
                return retourModele;
            }

            if (modele.IsFichier)
            {
                ModeleFichier modeleFichier = (ModeleFichier)modele;
                // Only local-access files flagged as a drive cause an extra call. The Drive
                // (Item2) found for the model is serialised and sent; a failed lookup aborts the
                // whole send.
                if (modeleFichier.Configuration.AccesFichier is AccesLocal accesLocal && accesLocal.IsDrive)
                {
                    RetourAvecErreur<Tuple<TokenBase, Drive>> retourToken = accesLocal.GetTokenOneDrive(provider.GetProjet().Drives, modeleFichier.Identifiant);
                    if (!retourToken.IsOperationReussie)
                    {
                        return retourToken;
                    }

                    Drive drive = retourToken.Retour.Item2;
                    GroupePersistantDico groupeDrive = new(drive.Cle);
                    drive.Enregistrer(groupeDrive, EnumEnregistrerArgs.Complet);
                    RetourAvecErreur retourDrive = service.AjouterOneDrive(groupeDrive.ToGroupePersistantBinaire());
                    if (!retourDrive.IsOperationReussie)
                    {
                        return retourDrive;
                    }
                }
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Loads each selected model and its connection, keeping the first occurrence of each in
    /// modeles. Example: selected [A, B, A] loads A twice and yields [A, B]. It then loads the DW
    /// connection and writes the persisted connection identifier into groupeResultQuery. The first
    /// failure is returned and no later loading happens.
    /// </summary>
    private static IRetourAvecErreur ChargerDependances(IEnumerable<Modele> modelesSelected, SourceProjetBase provider, ConnexionBaseDeDonnee connexionDW, List<Modele> modeles, GroupePersistantDico groupeResultQuery)
    {
        foreach (Modele modele in modelesSelected)
        {
            IRetourAvecErreur retourChargement = provider.ChargerModeleEtConnexion(modele, false);
            if (!retourChargement.IsOperationReussie)
            {
                return retourChargement;
            }
            if (!modeles.Contains(modele))
            {
                modeles.Add(modele);
            }
        }

        IRetourAvecErreur retourConnexion = provider.GetPersistance().ChargerConnexion(connexionDW, false, false);
        if (!retourConnexion.IsOperationReussie)
        {
            return retourConnexion;
        }

        IdentifiantConnexion identifiantConnexion = new();
        provider.GetPersistance().ChargerIdentifiantConnexion(identifiantConnexion);
        identifiantConnexion.Enregistrer(groupeResultQuery, EnumEnregistrerArgs.Complet);

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Passes the call straight to the service and returns its task without awaiting it.
    /// </summary>
    public static Task<RetourAvecErreur> LancerAsync(IETLSimple service, int idETL)
    {
        return service.LancerETLAsync(idETL);
    }

    /// <summary>
    /// Synchronous counterpart for the index update path, forwarding idETL unchanged to the
    /// service.
    /// </summary>
    public static RetourAvecErreur LancerMiseAJourIndex(IETLSimple service, int idETL)
    {
        return service.LancerMiseAJourIndex(idETL);
    }
}
