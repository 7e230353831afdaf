/*
 * Loads and saves the objects of a My System project through an IPersistanceMySystemSimple
 * service. InitialiserServicePersistance picks the service from the runtime type of the
 * configuration and calls Initialiser with the token. Loader methods mostly follow one pattern:
 * fetch a GroupePersistantBinaire, convert it to a GroupePersistantDico, reset the target with
 * InitialiserItem and call Charger, returning at the first failed step. Lock, rename, save and
 * undo-log calls pass the instance's Jeton so the service can tell which session acts. A static
 * lock shared by every instance makes connection loading in ChargerModeleEtConnexion run one
 * caller at a time, and Deconnecter, Dispose and Invalidate end the session.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.BI.Service.Streaming;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Fabrique;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using GalroVik.FW.Diagnostics;

namespace MyKernel.BI.Persistance.Classe
{
    /// <summary>
    /// Classe de base pour les classes de persistance My System en lecture
    /// </summary>
    public class PersistanceMySystemClientLecture : IDisposable
    {
        #region Attributes
        //==============================================================================
        private readonly IServicePersistanceMySystemCallBack _ServiceMySystemCallBack;
        /// <summary>
        /// Its runtime type selects the factory in InitialiserServicePersistance. A configuration
        /// that is neither ConfigurationServeur nor ConfigurationMySystemLocal matches no case, so
        /// the service field keeps its previous value.
        /// </summary>
        protected readonly ConfigurationMySystemBase _Configuration;
        /// <summary>
        /// Not readonly because InitialiserServicePersistance assigns it and Invalidate sets it to
        /// null. It is protected, so derived classes such as overrides of
        /// MigrationConnexionWebService can reach the same service.
        /// </summary>
        protected IPersistanceMySystemSimple _ServicePersistanceMySystem;
        /// <summary>
        /// Passed to Initialiser and to every lock, unlock, rename, connection save and undo-log
        /// call, so the service can attribute those operations to this session.
        /// </summary>
        private readonly Jeton _Jeton;
        #endregion

        #region Constructors
        //==============================================================================
        protected PersistanceMySystemClientLecture(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
        {
            _ServiceMySystemCallBack = callBack;
            _Configuration = configuration;
            _Jeton = jeton;
            // With isInitialiser false the service field stays null. Every method that calls
            // _ServicePersistanceMySystem, including Deconnecter, fails until
            // InitialiserServicePersistance has run.
            if (isInitialiser)
                InitialiserServicePersistance();
        }
        #endregion

        #region Static
        //==============================================================================
        private static readonly object _Lock = new();

        /// <summary>
        /// The constructor is protected, so this factory is how outside code gets a plain reader.
        /// With isInitialiser true, the constructor discards the result of
        /// InitialiserServicePersistance, so an Initialiser failure is not reported here. Callers
        /// that need the error should pass false and call InitialiserServicePersistance themselves.
        /// </summary>
        public static PersistanceMySystemClientLecture InstancierLecture(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
        {
            return new PersistanceMySystemClientLecture(callBack, configuration, jeton, isInitialiser);
        }
        #endregion

        #region Public methods
        //==============================================================================
        public Jeton Jeton => _Jeton;

        /// <summary>
        /// Enregistrement de la base
        /// </summary>
        public RetourAvecErreur EnregistrerConnexion(ConnexionBase connexion, EnumEnregistrerArgs args)
        {
            // The item carries the identifier, name, folder path and the parent's identifier,
            // which is null when the connection has no Parent. Its payload is the connection
            // serialized with the given args.
            ItemPersistantBinaire itemPersistant = new(connexion.Identifiant, connexion.Nom, connexion.GetPathDossier(), connexion.Parent?.Identifiant, connexion.Enregistrer(args));
            // The rights are serialized separately with the same args and stored as XML next to
            // the item, and the token identifies the saving session.
            return _ServicePersistanceMySystem.EnregistrerConnexion(itemPersistant, connexion.Droit.Enregistrer(args), EnumTypeStockageFichier.XML, Jeton);
        }

        public RetourAvecErreur EnregistrerTokensOAuth(Projet projet)
        {
            // The token count is used as the initial size of the list group.
            GroupePersistantList tokens = new(Str.TOKENS_OAUTH, projet.Tokens.Count);

            foreach (var token in projet.Tokens)
            {
                // Each token gets its own dictionary sub-group keyed by its Cle, and the token
                // writes itself into that sub-group.
                GroupePersistantDico tokenItem = tokens.AjouterGroupe(token.Cle);
                token.Enregistrer(tokenItem, EnumEnregistrerArgs.Enregistrable);
            }

            // The list is wrapped in a dictionary group with the same Str.TOKENS_OAUTH name.
            // ChargerTokens reads this shape back with GetGroupeListAndRemove(Str.TOKENS_OAUTH).
            GroupePersistantDico groupe = new(Str.TOKENS_OAUTH)
            {
                tokens
            };
            return _ServicePersistanceMySystem.EnregistrerTokensOAuth(groupe.ToGroupePersistantBinaire());
        }

        /// <summary>
        /// The service is set to null after disconnecting. Any call made after this, except
        /// Dispose, fails on the null field until InitialiserServicePersistance runs again.
        /// </summary>
        public void Invalidate()
        {
            ConsoleHelper.WriteLine("Invalidate PersistanceMySystemClientLecture");
            // This call must come before the field is cleared, because Deconnecter goes through
            // the service. A second Invalidate without re-initialising therefore reaches
            // Deconnecter on a null field.
            Deconnecter();
            _ServicePersistanceMySystem = null;
        }

        #endregion

        #region IDisposable
        //==============================================================================
        /// <summary>
        /// Déconnexion du client
        /// </summary>
        public RetourAvecErreur Deconnecter()
        {
            // The field stays set after disconnecting, so a later Dispose calls the service's
            // Deconnecter a second time.
            return _ServicePersistanceMySystem.Deconnecter();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The null check makes Dispose do nothing after Invalidate, or when the service was
            // never initialised. The disconnect result is discarded.
            if (_ServicePersistanceMySystem != null)
                Deconnecter();
        }
        #endregion

        #region Local methods
        //==============================================================================
        internal RetourAvecErreurDisposable<PersistanceMySystemClientLecture> InitialiserServicePersistance()
        {
            // It stays null when the configuration matches no case. The final test treats null as
            // success, so the method then returns a wrapper around this instance.
            RetourAvecErreur retour = null;
            switch (_Configuration) // pas de when pour respecter l'interface
            {
                // The server service is built with the callback. This is the only branch that
                // catches exceptions from Initialiser.
                case ConfigurationServeur configServeur:
                    {
                        // The field is assigned before Initialiser runs, so it stays set even if
                        // initialisation fails or throws. Dispose will then still call Deconnecter
                        // on it.
                        _ServicePersistanceMySystem = FabriquePersistanceMySystemSimple.Fabriquer(configServeur, _ServiceMySystemCallBack);
                        try
                        {
                            retour = _ServicePersistanceMySystem.Initialiser(Jeton);
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown during initialisation becomes a failed result
                            // whose translated message is formatted with configServeur.Serveur, so
                            // callers get a return value instead of an exception.
                            retour = new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, configServeur.Serveur));
                        }
                        break;
                    }
                case ConfigurationMySystemLocal configLocal:
                    {
                        // The local factory takes no callback. Exceptions from this Initialiser
                        // are not caught here and reach the caller.
                        _ServicePersistanceMySystem = Fabrique.FabriquePersistanceMySystem.Fabriquer(configLocal);
                        retour = _ServicePersistanceMySystem.Initialiser(Jeton);
                        break;
                    }
            }

            // The failure wrapper carries only the error. On success, or when no branch ran, the
            // wrapper carries this instance, so the caller receives the initialised reader.
            return retour != null && !retour.IsOperationReussie
                ? new RetourAvecErreurDisposable<PersistanceMySystemClientLecture>(retour)
                : new RetourAvecErreurDisposable<PersistanceMySystemClientLecture>(this);
        }

        /// <summary>
        /// Charge l'ensemble des modèles le projet
        /// </summary>
        public RetourAvecErreur ChargerProjet(Projet projet, bool isChargerModele = true)
        {
            IRetourAvecErreur retour;
            // The project file is requested by projet.Produit, and isChargerModele is forwarded so
            // the service receives the same choice used for the optional steps below.
            RetourAvecErreur<GroupePersistantBinaire>? retourChargerProjet = _ServicePersistanceMySystem.ChargerProjet(projet.Produit, isChargerModele);
            if (!retourChargerProjet.IsOperationReussie)
                return retourChargerProjet.ToRetourAvecErreur();
            GroupePersistantDico groupe = retourChargerProjet.Retour.ToGroupePersistantDico();
            // InitialiserItem resets the project before Charger fills it from the group. The last
            // Charger argument is true only when the group has no Str.DETACHE entry, the same test
            // used by the other loaders.
            projet.InitialiserItem();
            RetourAvecListErreur retourChargerGroupe = projet.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE));
            if (!retourChargerGroupe.IsOperationReussie)
                return retourChargerGroupe.ToRetourAvecErreur();

            // The project's attributes are stored beside its file (EnregistrerAttribut) and read back with it.
            projet.Attributs.Clear();
            // ChargerAttributs only appends, so the Clear above is what stops a reload from
            // duplicating attributes.
            retour = ChargerAttributs(projet.Attributs);
            if (!retour.IsOperationReussie)
                return retour.ToRetourAvecErreur();

            // When isChargerModele is false, migration, drives and OAuth tokens are skipped, and
            // projet.Drives and projet.Tokens keep whatever they already held.
            if (isChargerModele)
            {
                retour = MigrationConnexionWebService(projet);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();

                // ChargerProprietesOneDrive adds to projet.Drives without clearing it first.
                retour = ChargerDrives(projet);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();

                // Runs last. ChargerTokens clears projet.Tokens before filling it, so a reload
                // replaces the tokens.
                retour = ChargerTokensOAuth(projet);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// An extension point. The base version succeeds without touching the project, and
        /// ChargerProjet calls it after the attributes and before the drives, only when
        /// isChargerModele is true.
        /// </summary>
        protected virtual IRetourAvecErreur MigrationConnexionWebService(Projet projet)
        {
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// All-or-nothing: attributes are built in a local list and appended only once every name
        /// has loaded. For example, with names A, B and C where B fails, the method returns B's
        /// error and the target list gets none of them.
        /// </summary>
        protected IRetourAvecErreur ChargerAttributs(List<BI.Classe.Attribut> attributsARemplir)
        {
            // An empty name list gives success and adds nothing.
            RetourAvecErreur<List<string>> retour = RecupererNomsAttributs();
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            List<BI.Classe.Attribut> aRendre = new List<BI.Classe.Attribut>();

            foreach (string nom in retour.Retour)
            {
                // A fresh attribute is created for each name, so one attribute's data never leaks
                // into the next.
                BI.Classe.Attribut programmeEtl = new();
                IRetourAvecErreur retourCharger = ChargerAttribut(programmeEtl, nom);
                if (!retourCharger.IsOperationReussie)
                {
                    return retourCharger;
                }
                aRendre.Add(programmeEtl);
            }

            attributsARemplir.AddRange(aRendre);
            return RetourAvecErreur.OperationReussie;
        }

        private RetourAvecErreur<List<string>> RecupererNomsAttributs()
        {
            return _ServicePersistanceMySystem.RecupererNomsAttributs();
        }

        private IRetourAvecErreur ChargerAttribut(BI.Classe.Attribut aCharger, string nom)
        {
            // The service call is wrapped in a lambda that captures the name, so the helper can
            // ask for whichever inheritance level it needs through niveauH.
            return HeritageHelper.ChargerAvecHeritage<BI.Classe.Attribut>(aCharger, niveauH => _ServicePersistanceMySystem.ChargerAttribut(nom, niveauH));
        }


        /// <summary>
        /// Charge une base
        /// </summary>
        public IRetourAvecErreur ChargerConnexion(ConnexionBase connexion, bool isLoadTable, bool isForcer = false)
        {
            // Unless isForcer is set, a connection already marked IsCharged returns success
            // without any service call.
            if (isForcer || !connexion.IsCharged)
            {
                // The service looks the connection up by folder path and name, and also receives
                // whether it is a database connection and whether tables should be loaded.
                RetourAvecErreur<GroupePersistantBinaire> retourRecupGene = _ServicePersistanceMySystem.ChargerConnexion(connexion.GetPathDossier(), connexion.Nom,
                    connexion.IsConnexionDatabase, isLoadTable);
                if (!retourRecupGene.IsOperationReussie)
                    return retourRecupGene;

                GroupePersistantDico groupe = retourRecupGene.Retour.ToGroupePersistantDico();
                connexion.InitialiserItem();
                // Charger reports a list of errors, which is collapsed into a single
                // RetourAvecErreur for the caller.
                return connexion.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE)).ToRetourAvecErreur();
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Unlike ChargerConnexion, this has no IsCharged check, so every call fetches from the
        /// service and resets the folder.
        /// </summary>
        protected IRetourAvecErreur ChargerDossierGray(Dossier dossier)
        {
            RetourAvecErreur<GroupePersistantBinaire> retourRecupGene = _ServicePersistanceMySystem.ChargerDossierGray(dossier.GetPathDossier(), dossier.Nom);
            if (!retourRecupGene.IsOperationReussie)
                return retourRecupGene;

            GroupePersistantDico groupe = retourRecupGene.Retour.ToGroupePersistantDico();
            dossier.InitialiserItem();
            return dossier.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE)).ToRetourAvecErreur();
        }

        /// <summary>
        /// Charge un modèle et sa connexion associée. Les connexions depuis lesquelles le modèle est hérité ne seront pas chargées.
        /// </summary>
        public IRetourAvecErreur ChargerModeleEtConnexion(Modele modele, bool isForcer, bool isLoadTable)
        {
            // Unless isForcer is set, a model already marked IsCharged skips straight to
            // connection loading.
            if (isForcer || !modele.IsCharged)
            {
                //Charge le workspace (modèle + contournement d'anomalie pour celui d'héritage)
                List<GroupePersistantDico> groupes = new();

                var pathDossierEtComplement = modele.GetPathDossier();

                // Fetches inheritance levels 0 through GetNiveauHeritage inclusive. For example, a
                // level of 2 makes three calls, with i set to 0, 1 and 2.
                for (int i = 0; i <= modele.InfoExtension.Heritage.GetNiveauHeritage(); i++)
                {
                    var retourChargerModele = _ServicePersistanceMySystem.ChargerModele(pathDossierEtComplement, modele.GetNomOriginal(), i);
                    if (!retourChargerModele.IsOperationReussie)
                        return retourChargerModele;
                    GroupePersistantBinaire binaire = retourChargerModele.Retour;
                    // A level that returns an empty binary adds no group, so it has no effect on
                    // the load.
                    if (!binaire.IsEmpty())
                        groupes.Add(retourChargerModele.Retour.ToGroupePersistantDico());
                }

                // The reset comes only after every level has been fetched, so a failed fetch
                // leaves the model untouched. A Charger failure in the loop below can leave it
                // partly loaded.
                modele.InitialiserItem();
                foreach (GroupePersistantDico groupe in groupes)
                {
                    // Groups are applied in the order they were fetched, from level 0 upward.
                    RetourAvecListErreur retourChargerModeleGroupe = modele.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE));
                    if (!retourChargerModeleGroupe.IsOperationReussie)
                        return retourChargerModeleGroupe.ToRetourAvecErreur();
                }
                // Set only after every group has loaded. Any early return leaves it false, so the
                // next call retries the load.
                modele.IsCharged = true;
            }

            // The database parent connection is preferred. The model's web-service connection is
            // used only when there is no database parent, and when both are null the first block
            // below is skipped.
            ConnexionBase connexion, connexionDatawarehouse = modele.GetConnexionBaseDeDonneeParent(), connexionWebServices = modele.GetConnexionWebServiceModele();
            if (connexionDatawarehouse != null)
                connexion = connexionDatawarehouse;
            else
                connexion = connexionWebServices;

            //Charge la connexion associée
            lock (_Lock) //Pour eviter que les connexions soient chargées en double
            {
                // The check and the load both happen inside the static lock, so concurrent calls
                // from any instance run this block one at a time.
                if (connexion != null && (isForcer || !connexion.IsCharged))
                {
                    RetourAvecErreur<GroupePersistantBinaire> retourChargerConnexion = _ServicePersistanceMySystem.ChargerConnexion(connexion.GetPathDossier(), connexion.Nom,
                        connexion.IsConnexionDatabase, isLoadTable);
                    if (!retourChargerConnexion.IsOperationReussie)
                        return retourChargerConnexion;

                    GroupePersistantDico groupe = retourChargerConnexion.Retour.ToGroupePersistantDico();
                    connexion.InitialiserItem();
                    RetourAvecListErreur retourChargerConnexionGroupe = connexion.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE));
                    if (!retourChargerConnexionGroupe.IsOperationReussie)
                        return retourChargerConnexionGroupe.ToRetourAvecErreur();
                }

                // Charge la connexion du dataWarehouse
                ConnexionBaseDeDonnee connexionDataWarehouse = modele.GetProjet()?.GetDatawarehouseOrDefault();
                // The project's datawarehouse connection is loaded as well. It is skipped when the
                // model has no project or the project has no datawarehouse, and the same isForcer
                // and IsCharged rule applies to it.
                if (connexionDataWarehouse != null && (isForcer || !connexionDataWarehouse.IsCharged))
                {
                    RetourAvecErreur<GroupePersistantBinaire> retourChargerConnexion = _ServicePersistanceMySystem.ChargerConnexion(connexionDataWarehouse.GetPathDossier(), connexionDataWarehouse.Nom,
                        connexionDataWarehouse.IsConnexionDatabase, isLoadTable);
                    if (!retourChargerConnexion.IsOperationReussie)
                        return retourChargerConnexion;
                    GroupePersistantDico groupe = retourChargerConnexion.Retour.ToGroupePersistantDico();
                    connexionDataWarehouse.InitialiserItem();
                    RetourAvecListErreur retourChargerConnexionGroupe = connexionDataWarehouse.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE));
                    if (!retourChargerConnexionGroupe.IsOperationReussie)
                        return retourChargerConnexionGroupe.ToRetourAvecErreur();
                }
            }

            // Returns success even when there was no connection to load.
            return RetourAvecErreur.OperationReussie;
        }


        /// <summary>
        /// Charge une table de correspondance
        /// </summary>
        public IRetourAvecErreur ChargerTableCorrespondance(TableCorrespondance table, string derniereCleACharger)
        {
            // There is no isForcer here: a table already marked IsCharged returns success at once.
            // derniereCleACharger is passed on to the service.
            if (!table.IsCharged)
            {
                RetourAvecErreur<GroupePersistantBinaire> retourRecupGene = _ServicePersistanceMySystem.ChargerTableCorrespondance(table.Nom, derniereCleACharger);
                if (!retourRecupGene.IsOperationReussie)
                    return retourRecupGene;
                GroupePersistantDico groupe = retourRecupGene.Retour.ToGroupePersistantDico();
                // Unlike the other loaders, no InitialiserItem reset runs before Charger.
                return table.Charger(groupe, EnumEnregistrerArgs.Enregistrable, !groupe.Contains(Str.DETACHE)).ToRetourAvecErreur();
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Retourne le fichier de specifications des utilisateurs / Groupes
        /// </summary>
        internal RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string pathDossier, bool isCharger, bool isUser, bool isRecursif, bool isRecupAll)
        {
            // Returns the raw binary, leaving the conversion and loading to the caller.
            return _ServicePersistanceMySystem.ChargerUtilisateurOuGroupe(pathDossier, isCharger, isUser, isRecursif, isRecupAll);
        }

        /// <summary>
        /// Retourne les langues supportées pour l'internationalisation
        /// </summary>
        public RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation()
        {
            return _ServicePersistanceMySystem.ChargerLanguesInternationalisation();
        }

        /// <summary>
        /// Charge une traductions projet en mode Lecture
        /// </summary>
        public RetourAvecListErreur ChargerTraductionProjet(TraductionLangue traductionLangue)
        {
            RetourAvecListErreur retour = new();
            // The translation is requested by the language's Identifiant. A service failure is
            // wrapped in a list result so both paths return the same type.
            RetourAvecErreur<GroupePersistantBinaire>? retourRecupTraduction = _ServicePersistanceMySystem.ChargerTraductionProjet(traductionLangue.Identifiant);
            if (!retourRecupTraduction.IsOperationReussie)
            {
                retour.Add(retourRecupTraduction);
                return retour;
            }

            // Charger receives the binary directly, without conversion to a dictionary group.
            return traductionLangue.Charger(retourRecupTraduction.Retour, EnumEnregistrerArgs.Enregistrable, false);
        }

        /// <summary>
        /// Charge les traductions projet pour tous languages en mode Lecture
        /// </summary>
        public RetourAvecListErreur ChargerTraductionsProjet(Projet projet)
        {
            RetourAvecListErreur retour = new();
            RetourAvecErreur<GroupePersistantBinaire>? retourRecupTraductions = _ServicePersistanceMySystem.ChargerTraductionsProjet();
            if (!retourRecupTraductions.IsOperationReussie)
            {
                retour.Add(retourRecupTraductions);
                return retour;
            }

            // Loads every language at once into the project's InternationalisationProjet, passing
            // the binary directly as in ChargerTraductionProjet.
            return projet.InternationalisationProjet.Charger(retourRecupTraductions.Retour, EnumEnregistrerArgs.Enregistrable, false);
        }

        /// <summary>
        /// Retourne les fichiers de specifications des groupes
        /// </summary>
        internal RetourAvecErreur<List<GroupePersistantBinaire>> ChargerGroupes(List<string> nomLs, List<string> cheminLs, bool isRecupAll)
        {
            return _ServicePersistanceMySystem.ChargerGroupes(nomLs, cheminLs, isRecupAll);
        }

        /// <summary>
        /// Charge la gestion des utilisateurs
        /// </summary>
        [Obsolete("Eviter de l'utiliser car ce n'est pas optimisé")]
        public IRetourAvecErreur ChargerUtilisateurs(GestionUtilisateurs gestionUtilisateurs)
        {
            #region Controles
            // Already loaded means nothing is fetched or reset.
            if (gestionUtilisateurs.IsCharged)
                return RetourAvecErreur.OperationReussie;
            #endregion

            // The reset happens once, before both files are read, so users and groups are loaded
            // into the same emptied object.
            gestionUtilisateurs.Reinitialiser();

            //Recup des utilisateurs
            RetourAvecErreur<GroupePersistantBinaire> retourRecupUser = _ServicePersistanceMySystem.ChargerUtilisateurs(false);
            // A failed user fetch is not returned here, and loading goes on to the group file.
            if (retourRecupUser.IsOperationReussie)
            {
                GroupePersistantDico groupeUser = retourRecupUser.Retour.ToGroupePersistantDico();
                // The last argument is true when the root group's key matches Str.USER, ignoring
                // case. The group file below uses the same test.
                RetourAvecListErreur retourChargerUser = gestionUtilisateurs.Charger(groupeUser, EnumEnregistrerArgs.Enregistrable, groupeUser.GetKey().Equals(Str.USER, StringComparison.OrdinalIgnoreCase));
                if (!retourChargerUser.IsOperationReussie)
                    return retourChargerUser.ToRetourAvecErreur();
            }

            //Recup du groupe
            RetourAvecErreur<GroupePersistantBinaire> retourRecupGroupe = _ServicePersistanceMySystem.ChargerUtilisateurs(true);
            if (retourRecupGroupe.IsOperationReussie)
            {
                GroupePersistantDico groupeUser = retourRecupGroupe.Retour.ToGroupePersistantDico();
                RetourAvecListErreur retourChargerGroupe = gestionUtilisateurs.Charger(groupeUser, EnumEnregistrerArgs.Enregistrable, groupeUser.GetKey().Equals(Str.USER, StringComparison.OrdinalIgnoreCase));
                if (!retourChargerGroupe.IsOperationReussie)
                    return retourChargerGroupe.ToRetourAvecErreur();
            }

            // Fails only when both fetches failed, and then returns the group fetch's error. For
            // example, if users fail and groups load, the call succeeds with only the groups
            // loaded.
            if (!retourRecupUser.IsOperationReussie && !retourRecupGroupe.IsOperationReussie)
                return retourRecupGroupe.ToRetourAvecErreur();
            return RetourAvecErreur.OperationReussie;
        }

        public IRetourAvecErreur ChargerIdentifiantConnexion(IdentifiantConnexion identifiantConnexion)
        {
            // The connection identifiers are fetched without any argument from this call.
            RetourAvecErreur<GroupePersistantBinaire> retourChargerApache = _ServicePersistanceMySystem.ChargerIdentifiantConnexion();
            if (!retourChargerApache.IsOperationReussie)
                return retourChargerApache;
            // The binary is passed directly, without conversion to a dictionary group.
            RetourAvecListErreur retourChargerApacheIde = identifiantConnexion.Charger(retourChargerApache.Retour, EnumEnregistrerArgs.Enregistrable, false);
            // The list result is flattened into a single result carrying its success flag, message
            // and detail.
            return new RetourAvecErreur(retourChargerApacheIde.IsOperationReussie, retourChargerApacheIde.MessageErreur, retourChargerApacheIde.DetailErreur, false);
        }

        /// <summary>
        /// Charge un fichier
        /// </summary>
        public RetourAvecErreur InitialiserFichier(string fichier, bool isLecture)
        {
            return _ServicePersistanceMySystem.InitialiserFichier(fichier, isLecture);
        }

        /// <summary>
        /// Finaliser la persistance en fermant le fichier si nécéssaire
        /// </summary>
        public RetourAvecErreur FinaliserFichier()
        {
            return _ServicePersistanceMySystem.FinaliserFichier();
        }

        /// <summary>
        /// Verrouille un item
        /// </summary>
        public RetourAvecErreur VerrouillerItem(ItemProjetBase item)
        {
            // The lock is keyed by the item's Identifiant and held under this instance's Jeton.
            // DeverrouillerItem passes the same pair.
            return _ServicePersistanceMySystem.VerrouillerItem(item.Identifiant, Jeton);
        }

        /// <summary>
        /// Verrouille un item
        /// </summary>
        public async Task<RetourAvecErreur> VerrouillerItemAsync(ItemProjetBase item)
        {
            // Async form of the same lock call with the same identifier and token.
            return await _ServicePersistanceMySystem.VerrouillerItemAsync(item.Identifiant, Jeton);
        }

        /// <summary>
        /// Déverrouille un item
        /// </summary>
        public RetourAvecErreur DeverrouillerItem(ItemProjetBase item)
        {
            // Unlocks by item Identifiant under this instance's Jeton.
            return _ServicePersistanceMySystem.DeverrouillerItem(item.Identifiant, Jeton);
        }

        /// <summary>
        /// Déverrouille un item
        /// </summary>
        public async Task<RetourAvecErreur> DeverrouillerItemAsync(ItemProjetBase item)
        {
            return await _ServicePersistanceMySystem.DeverrouillerItemAsync(item.Identifiant, Jeton);
        }

        /// <summary>
        /// Renomme un item
        /// </summary>
        public RetourAvecErreur RenommerItem(ItemProjetBase item, string nom)
        {
            // The rename is requested with the item's Identifiant and this instance's Jeton.
            return _ServicePersistanceMySystem.RenommerItem(item.Identifiant, nom, Jeton);
        }

        /// <summary>
        /// Retourne la liste verrouillée dans le projet courant
        /// </summary>
        public Dictionary<string, Jeton> GetItemsProjetVerrouilledCollaboratif()
        {
            // Only Retour is returned, so any error information on the service result is dropped
            // and the caller gets whatever Retour holds. The same applies to the other methods
            // here that return .Retour.
            return _ServicePersistanceMySystem.GetItemsProjetVerrouilledCollaboratif().Retour;
        }
        /// <summary>
        /// Retourne la liste verrouillée dans le projet <paramref name="nomProjet"/>
        /// </summary>
        public List<Jeton> GetVerrouilleursCollaboratif(string nomProjet)
        {
            return _ServicePersistanceMySystem.GetVerrouilleursCollaboratif(nomProjet).Retour;
        }

        /// <summary>
        /// Tente de verrouiller les modèles publied
        /// </summary>
        public RetourAvecErreur VerrouillerModelesPublied()
        {
            // The published-model lock is taken under this session's Jeton.
            return _ServicePersistanceMySystem.VerrouillerModelesPublied(Jeton);
        }

        /// <summary>
        /// Tente de déverrouiller les modèles publied
        /// </summary>
        public RetourAvecErreur DeverrouillerModelesPublied()
        {
            return _ServicePersistanceMySystem.DeverrouillerModelesPublied(Jeton);
        }

        /// <summary>
        /// Vérifie si verrouillé
        /// </summary>
        public Tuple<bool, Jeton> IsModelesPubliedVerrouilled()
        {
            // Returns the pair from Retour: whether the published models are locked, and a Jeton.
            return _ServicePersistanceMySystem.IsModelesPubliedVerrouilled().Retour;
        }

        /// <summary>
        /// Tente de déverrouiller les tables de correspondances
        /// </summary>
        public RetourAvecErreur DeverrouillerTablesCorrespondances()
        {
            // Unlocks the correspondence tables under this session's Jeton.
            return _ServicePersistanceMySystem.DeverrouillerTablesCorrespondances(Jeton);
        }


        /// <summary>
        /// Tente de verrouiller les tables de correspondances
        /// </summary>
        public RetourAvecErreur VerrouillerTablesCorrespondances()
        {
            return _ServicePersistanceMySystem.VerrouillerTablesCorrespondances(Jeton);
        }


        /// <summary>
        /// Vérifie si verrouillé
        /// </summary>
        public Tuple<bool, Jeton> IsTablesCorrespondancesVerrouilled()
        {
            // Returns Retour directly, so any error on the service result is dropped.
            return _ServicePersistanceMySystem.IsTablesCorrespondancesVerrouilled().Retour;
        }


        /// <summary>
        /// Tente de déverrouiller la gestion ETL
        /// </summary>
        public RetourAvecErreur DeverrouillerGestionETL()
        {
            // Unlocks the ETL management under this session's Jeton.
            return _ServicePersistanceMySystem.DeverrouillerGestionETL(Jeton);
        }


        /// <summary>
        /// Tente de verrouiller la gestion ETL
        /// </summary>
        public RetourAvecErreur VerrouillerGestionETL()
        {
            return _ServicePersistanceMySystem.VerrouillerGestionETL(Jeton);
        }


        /// <summary>
        /// Vérifie si verrouillé
        /// </summary>
        public Tuple<bool, Jeton> IsGestionETLVerrouilled()
        {
            // Returns Retour directly, so any error on the service result is dropped.
            return _ServicePersistanceMySystem.IsGestionETLVerrouilled().Retour;
        }

        /// <summary>
        ///  Vérifie si le fichier donnees (csv ou txt) est bien présent sur le serveur et retourne le chemin complet 
        /// </summary>
        public RetourAvecErreur IsFichierExiste(string dossier, string cheminFichier, EnumEmplacementFichier emplacement, IdentifiantConnexion identifiantConnexion)
        {
            // The identifier object is serialized with EnumEnregistrerArgs.JustIde before it goes
            // to the service. The other server-side file and path checks below do the same.
            return _ServicePersistanceMySystem.IsFichierExiste(dossier, cheminFichier, emplacement, identifiantConnexion.Enregistrer(EnumEnregistrerArgs.JustIde));
        }

        /// <summary>
        /// Vérifie si on a accés au chemin
        /// </summary>
        public RetourAvecErreur IsCheminValide(string chemin,IdentifiantConnexion identifiantConnexion)
        {
            // Sends the identifiers serialized with JustIde, together with the path to check.
            return _ServicePersistanceMySystem.IsCheminValide(chemin, identifiantConnexion.Enregistrer(EnumEnregistrerArgs.JustIde));
        }


        /// <summary>
        ///  Vérifie si il existe dans le dossier des fichiers corresppondant au masque d'un objet de conformisation
        ///  Exemple des fichiers : fichier.1.csv, fichier.2.csv, ... fichier.n.csv
        /// </summary>
        public RetourAvecErreur IsConsoFichierExiste(string dossier, string masque,IdentifiantConnexion identifiantConnexion)
        {
            // The folder and the mask are forwarded, together with the identifiers serialized with
            // JustIde.
            return _ServicePersistanceMySystem.IsConsoFichierExiste(dossier, masque, identifiantConnexion.Enregistrer(EnumEnregistrerArgs.JustIde));
        }

        /// <summary>
        /// Verifie si la gestion des utilisateurs est Pink
        /// </summary>
        internal RetourAvecErreur<bool> GetIsGestionUtilisateurPink()
        {
            return _ServicePersistanceMySystem.IsGestionUtilisateurPink();
        }

        /// <summary>
        /// Retourne le type de version du projet (current/obsolete)
        /// </summary>
        public RetourAvecErreur<EnumVersionProjet> GetVersionProjet()
        {
            return _ServicePersistanceMySystem.GetVersionProjet();
        }

        /// <summary>
        /// Copier les fichiers d'un dossier vers un nouveau dossier 
        /// </summary>
        public RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string nomDossierDataUniqueSource, string nomDossierDataUniqueDest)
        {
            // The source and destination folder names are forwarded to the service as given.
            return _ServicePersistanceMySystem.CopierFichiersDonneesPourModeleFichier(nomDossierDataUniqueSource, nomDossierDataUniqueDest);
        }

        private IRetourAvecErreur ChargerDrives(Projet projet)
        {
            // A failed fetch is returned as it is. On success, parsing cannot report an error
            // because ChargerProprietesOneDrive returns nothing.
            RetourAvecErreur<GroupePersistantBinaire> retourChargerDrives = _ServicePersistanceMySystem.ChargerProprietesOneDrives();
            if (!retourChargerDrives.IsOperationReussie)
                return retourChargerDrives;

            ChargerProprietesOneDrive(retourChargerDrives.Retour, projet);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Static, so it can fill a project from a binary obtained anywhere, not only from this
        /// reader's service.
        /// </summary>
        public static void ChargerProprietesOneDrive(GroupePersistantBinaire g, Projet projet)
        {
            GroupePersistantDico groupe = g.ToGroupePersistantDico();
            // Each flag is read and removed from the group, and defaults to false when missing.
            projet.IsAutorisedOneDrivePerso = groupe.GetProprieteAndRemove<bool>("isAutorisedOneDrivePerso", string.Empty, false);
            projet.IsAutorisedGoogleDrivePerso = groupe.GetProprieteAndRemove<bool>("isAutorisedGoogleDrivePerso", string.Empty, false);

            // Both key names are passed to GetGroupeListAndRemove. A null result means no stored
            // drives, and only the default drives below can be added.
            GroupePersistantList? drives = groupe.GetGroupeListAndRemove("drives", "oneDrives");
            if (drives != null)
            {
                // Only dictionary entries become drives. Each is built as OneDrive before Charger
                // fills it.
                foreach (GroupePersistantDico driveItem in drives.OfType<GroupePersistantDico>())
                {
                    Drive drive = new(projet, EnumTypeDrive.OneDrive);
                    drive.Charger(driveItem, EnumEnregistrerArgs.Enregistrable, false);
                    projet.Drives.Add(drive);
                }
            }

            if (projet.IsAutorisedOneDrivePerso)
            {
                // A default personal OneDrive is added only when no existing drive reports
                // IsDefaultDrive, and it gets the fixed Str.ONE_DRIVE_FOLDER_ID_DEFAUT identifier.
                if (projet.Drives.All(d => !d.IsDefaultDrive()))
                {
                    Drive driveDefaut = new(projet, EnumTypeDrive.OneDrive) { Nom = Str.MA_ONEDRIVE_PERSO };
                    GenerateurIdentifiant.ModifierId(projet, driveDefaut, Str.ONE_DRIVE_FOLDER_ID_DEFAUT, false);
                    projet.Drives.Add(driveDefaut);
                }
            }

            if (projet.IsAutorisedGoogleDrivePerso)
            {
                // This check also sees the OneDrive default added just above. Whether a Google
                // default is added when both flags are on therefore depends on what IsDefaultDrive
                // returns for that drive.
                if (projet.Drives.All(d => !d.IsDefaultDrive()))
                {
                    Drive driveDefaut = new(projet, EnumTypeDrive.GoogleDrive) { Nom = Str.MON_DRIVE_GOOGLE_PERSO };
                    GenerateurIdentifiant.ModifierId(projet, driveDefaut, Str.GOOGLE_DRIVE_FOLDER_ID_DEFAUT, false);
                    projet.Drives.Add(driveDefaut);
                }
            }
        }

        /// <summary>
        /// Charge tous les tokens (Pour un prestataire)
        /// </summary>
        public IRetourAvecErreur ChargerTokensOAuth(Projet projet)
        {
            // A failed fetch is returned before ChargerTokens runs, so projet.Tokens is left
            // unchanged in that case.
            RetourAvecErreur<GroupePersistantBinaire> retourChargerTokens = _ServicePersistanceMySystem.ChargerTokensOAuth();
            if (!retourChargerTokens.IsOperationReussie)
                return retourChargerTokens;

            ChargerTokens(retourChargerTokens.Retour, projet);

            return RetourAvecErreur.OperationReussie;
        }

        private static void ChargerTokens(GroupePersistantBinaire binaire, Projet projet)
        {
            GroupePersistantDico retourChargerTokens = binaire.ToGroupePersistantDico();
            // Clearing first makes a reload replace the tokens. A missing Str.TOKENS_OAUTH list
            // leaves the project with no tokens.
            projet.Tokens.Clear();
            GroupePersistantList? tokens = retourChargerTokens.GetGroupeListAndRemove(Str.TOKENS_OAUTH);
            if (tokens != null)
            {
                foreach (GroupePersistantDico token in tokens.OfType<GroupePersistantDico>())
                {
                    // A Str.CLASSE_NAME equal to Str.C_DATA_SOURCE gives a TokenCData. Any other
                    // value, including a missing one that reads as null, gives a TokenOAuth.
                    TokenBase tokenOauth = token.GetPropriete(Str.CLASSE_NAME, null) == Str.C_DATA_SOURCE
                        ? new TokenCData()
                        : new TokenOAuth();

                    tokenOauth.Charger(token, EnumEnregistrerArgs.Enregistrable, false);
                    projet.Tokens.Add(tokenOauth);
                }
            }
        }


        public RetourAvecErreur<List<GroupePersistantBinaire>> ListerFichiersServeur(string dossierServeur, IdentifiantConnexion identifiantConnexion, string cheminRelatif)
        {
            // Forwards the server folder and relative path, with the identifiers serialized as
            // JustIde.
            return _ServicePersistanceMySystem.ListerFichiersServeur(dossierServeur, identifiantConnexion.Enregistrer(EnumEnregistrerArgs.JustIde), cheminRelatif);
        }

        public RetourAvecErreur<List<GroupePersistantBinaire>> ListerDossiersDashboards(IdentifiantConnexion identifiantConnexion, string cheminRelatif)
        {
            // Same pattern for dashboard folders: the identifiers are serialized as JustIde and
            // the relative path is forwarded.
            return _ServicePersistanceMySystem.ListerDossiersDashboards(identifiantConnexion.Enregistrer(EnumEnregistrerArgs.JustIde), cheminRelatif);
        }

        /// <summary>
        /// Log ce qui vient d'être effectué (sera loggué selon les règles de l'IPersistanceMySystemCallBack
        /// </summary>
        public void LogUndoRedo(string libelle)
        {
            // The label is logged under this session's Jeton.
            _ServicePersistanceMySystem.LogUndoRedo(libelle, Jeton);
        }

        /// <summary>
        /// Audit settings are read and written straight through the service, with no caching here.
        /// </summary>
        public RetourAvecErreur<bool> GetIsAuditActived()
        {
            return _ServicePersistanceMySystem.GetIsAuditActived();
        }

        public RetourAvecErreur SetIsAuditActived(bool isActived)
        {
            return _ServicePersistanceMySystem.SetIsAuditActived(isActived);
        }
        /// <summary>
        /// Reads the audit retention period in days from the service.
        /// </summary>
        public RetourAvecErreur<int> GetAuditDureeConservationEnJours()
        {
            return _ServicePersistanceMySystem.GetAuditDureeConservationEnJours();
        }
        /// <summary>
        /// The value is forwarded unchecked, so any range rule is the service's.
        /// </summary>
        public RetourAvecErreur SetAuditDureeConservationEnJours(int auditDureeConservationEnJours)
        {
            return _ServicePersistanceMySystem.SetAuditDureeConservationEnJours(auditDureeConservationEnJours);
        }
        /// <summary>
        /// This overload and the two below share one name and are told apart by the list's element
        /// type. Field logs go to EnregistrerAuditChamp.
        /// </summary>
        internal RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailsChampLogsDTO)
        {
            return _ServicePersistanceMySystem.EnregistrerAuditChamp(detailsChampLogsDTO);
        }
        /// <summary>
        /// Distribution logs go to EnregistrerAuditDiffusionProgrammation despite the shared method
        /// name.
        /// </summary>
        internal RetourAvecErreur EnregistrerAuditChamp(List<DetailedDistributionLogsDTO> detailsDiffusionLogsDTO)
        {
            return _ServicePersistanceMySystem.EnregistrerAuditDiffusionProgrammation(detailsDiffusionLogsDTO);
        }
        /// <summary>
        /// Dashboard logs go to EnregistrerAuditDashboard.
        /// </summary>
        internal RetourAvecErreur EnregistrerAuditChamp(List<DetailedDashboardLogsDTO> detailsDashboardLogsDTO)
        {
            return _ServicePersistanceMySystem.EnregistrerAuditDashboard(detailsDashboardLogsDTO);
        }

        /// <summary>
        /// Takes pairs of strings, and the result is keyed by the same pairs.
        /// </summary>
        public RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string,string )> idChamps)
        {
            return _ServicePersistanceMySystem.GetImpactEtDependanceItemsImpacted(idChamps);
        }
        /// <summary>
        /// An overload on plain model identifiers that calls GetImpactEtDependanceModeles, with the
        /// result keyed by those identifiers.
        /// </summary>
        public RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<string> identifiantModeles)
        {
            return _ServicePersistanceMySystem.GetImpactEtDependanceModeles(identifiantModeles);
        }

        public RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            // The parameters object is forwarded as it is.
            return _ServicePersistanceMySystem.GetImpactEtDependanceDetail(parametres);
        }

        public Task<RetourAvecErreur> PurgeLog()
        {
            // Returns the service's task without awaiting it, so the caller observes completion
            // and any failure.
            return _ServicePersistanceMySystem.PurgeLog();
        }

        #endregion
    }
}
