using MyDatabase.Interface.MyEnum;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Exceptions;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyCore.FW.Helper;

namespace MyKernel.Engine.Moteur
{
    /// <summary>
    /// Permet à partir d'un modèle de requeter pour retourner une liste d'enregistrement
    /// </summary>
    public static partial class GenerateurListeEnregistrementKernel
    {
        #region Récupération liste d'enregistrement
        /// <summary>
        /// Génère une liste d'enregistrement (une ligne pour chaque idcle de la table maitre)
        /// </summary>
        /// <param name="connexionARequeter">Connexion à la base de données à requeter</param>
        /// <param name="modele">Table maitre pour les champs d'idcle.</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="champsDestination">Liste des champs à récupérer</param>
        /// <param name="champsANePasCalculer">Liste des champs qui ne sont pas à calculer</param>
        /// <param name="configuration">Configuration du serveur</param>
        /// <param name="filtreWhere">Filtre à appliquer sur les enregistrements.</param>
        /// <param name="filtreHaving">Filtre à appliquer sur les enregistrements agrégés.</param>
        /// <param name="isDistinct">distinct permet de supprimer les lignes en double</param>
        /// <returns>Une liste d'enregistrements</returns>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementModeleSimple(Modele modele, ConnexionBaseDeDonnee connexionARequeter, IReadOnlyBaseDeDonnee baseDeDonnee, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IReadOnlyList<IFormuleExecutionBI<Champ>> champsANePasCalculer, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, bool isDistinct, Champ champAVoirValeur, bool isOrdonnerClePrimaire, ConfigurationServeur configuration, bool isAgreger, bool isInclureToutesLesJointures, bool isRemonterProblemeFiltre, EnumTypeExecution execution, Func<bool> isDemandeAnnuler)
        {
            // A simple model serves as both the source and the destination model in the
            // preparation.
            PreparationMoteurSQL? preparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(modele, modele, champsDestination, filtreWhere, filtreHaving, isInclureToutesLesJointures, execution, false);

            TimeSpan timeOut = modele.GetTimeOut();
            return GenererListeEnregistrementUneRequete(preparation, connexionARequeter, baseDeDonnee, champsDestination, champsANePasCalculer, filtreWhere, filtreHaving, isDistinct, champAVoirValeur, isOrdonnerClePrimaire, configuration, isAgreger, isRequeteSource: true, isRemonterProblemeFiltre, execution, isDemandeAnnuler, timeOut);
        }

#if MODELE_CONSO_INTRA_SOURCE
        /// <summary>
        /// Génère une liste d'enregistrement (une ligne pour chaque idcle de la table maitre)
        /// </summary>
        /// <param name="modele">Table maitre pour les champs d'idcle.</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="champsDestination">Liste des champs à récupérer</param>
        /// <param name="filtreWhere">Filtre à appliquer sur les enregistrements.</param>
        /// <param name="filtreHaving">Filtre à appliquer sur les enregistrements agrégés.</param>
        /// <param name="isDistinct">distinct permet de supprimer les lignes en double</param>
        /// <returns>Une liste d'enregistrements</returns>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementModeleConso(ModeleConso modele, IReadOnlyBaseDeDonnee baseDeDonnee, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, bool isDistinct, ConfigurationServeur configuration, bool isRemonterProblemeFiltre, EnumTypeExecution execution, Func<bool> isDemandeAnnuler, ChampFormuleExecutionBI<Champ>? champARajouter = null)
        {
            // All preparations are built up front, and the first failure stops everything before
            // any query runs.
            List<RetourAvecErreur<PreparationMoteurSQLConso>>? listePreparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementConso(modele, filtreWhere, filtreHaving, champsDestination.Select(c => c.FormuleBIBase).ToList(), champARajouter).ToList();

            RetourAvecErreur<PreparationMoteurSQLConso>? retourErreur = listePreparation.FirstOrDefault(c => !c.IsOperationReussie);

            if (retourErreur != null)
            {
                return retourErreur.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>>? enumerableRetourListeEnregistrements = EnumererGenererListeEnregistrementConso(listePreparation.Select(c => c.Retour), modele, baseDeDonnee, isDistinct, configuration, isRemonterProblemeFiltre, execution, isDemandeAnnuler);

            // Calculation happens per source inside AssemblerEtCalculerConsolidation, applying
            // filtreWhere with the having calculator on the merged fields.
            var calculateurHaving = new Calculateur(false, Traduction.rs_CalculateurFiltreHaving);
            //S'il y a des champs à calculer et des filtres, il faut les calculer et les filtrer
            List<ChampCalculateur>? champsCalculateur = champsDestination.Select(item => new ChampCalculateur(item, item.FormuleBIBase.ClonerAvecIntraSource())).ToList();

            return RetourAvecErreurHelper.Create(AssemblerEtCalculerConsolidation(enumerableRetourListeEnregistrements, listePreparation.Select(c => c.Retour).ToList(), champsDestination, champARajouter, calcule => calculateurHaving.CalculerEtFiltrer(calcule, champsCalculateur, filtreWhere, true, false, true)));
        }

        /// <summary>
        /// Enumère les enregistrements de chaque préparation d'un modèle consolidé.
        /// </summary>
        /// <param name="preparations">Liste des préparation du moteur SQL qui contient les expressions SQL à écrire dans les requêtes</param>
        /// <param name="modele">Modèle consolidé à requeter</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="isDistinct">distinct permet de supprimer les lignes en double</param>
        /// <param name="configuration">Configuration du serveur</param>
        private static IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>> EnumererGenererListeEnregistrementConso(IEnumerable<PreparationMoteurSQLConso> preparations, ModeleConso modele, IReadOnlyBaseDeDonnee baseDeDonnee, bool isDistinct, ConfigurationServeur configuration, bool isRemonterProblemeFiltre, EnumTypeExecution execution, Func<bool> isDemandeAnnuler)
        {
            ConnexionBaseDeDonnee? connexion = modele.ConnexionBaseDonneeNullable;
            TimeSpan timeOut = modele.GetTimeOut();

            foreach (PreparationMoteurSQLConso preparation in preparations)
            {
                // An unconfigured connection stops the enumeration after a single error, because
                // no source can be queried.
                if (connexion == null || connexion.ConnexionType == EnumConnexion.Non_Configure)
                {
                    yield return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(null, string.Format(Traduction.rs_LaConnexionNEstPasConfiguree, connexion?.Nom), null);
                    yield break;
                }

                RetourAvecErreur<string> avecErreurRequeteSQL = GenererRequeteSQL(connexion, baseDeDonnee, preparation, preparation.FiltreWhere, null, isDistinct, isOrdonnerClePrimaire: false, isRequeteSource: true, execution);

                // A source whose SQL cannot be built yields its error and the next source is still
                // tried.
                if (!avecErreurRequeteSQL.IsOperationReussie || avecErreurRequeteSQL.Retour == null)
                {
                    yield return avecErreurRequeteSQL.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                    continue;
                }

                TimeSpan? idleTime = connexion.DelaiApresFermeture != -1 ? new TimeSpan(0, 0, connexion.DelaiApresFermeture) : null;
                RequeteurClientSQL requeteur = new RequeteurClientSQL(configuration, idleTime, timeOut);

                RetourAvecErreur reponse = requeteur.InitialiserRequete(new ParametreRequeteurSQL(avecErreurRequeteSQL.Retour, connexion, baseDeDonnee, preparation.ChampCalculeTelbeZa, timeOut, execution.IsArreterSelectSiErreur()));
                if (!reponse.IsOperationReussie)
                {
                    yield return reponse.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                    continue;
                }

                var calculateurWhere = new Calculateur(false, Traduction.rs_CalculateurFiltreWhere);
                List<ChampCalculateur> champsCalculateur = preparation.ChampUtilises.Select(item => new ChampCalculateur(item, item.FormuleBI.ClonerAvecIntraSource())).ToList();

                // Each source is filtered with its own where filter before being merged.
                IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements = calculateurWhere.CalculerEtFiltrer(requeteur.EnumererRequeteur(isDemandeAnnuler), champsCalculateur, preparation.FiltreWhere, true, isRemonterProblemeFiltre, true);

                yield return RetourAvecErreurHelper.Create(enregistrements);
            }
        }

#endif
        /// <summary>
        /// Génère une liste d'enregistrement (une ligne pour chaque idcle de la table maitre).
        /// </summary>
        /// <param name="requete">Requête SQL à executer</param>
        /// <param name="connexionARequeter">Connexion à la base de données à requeter</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="serviceRequeteurClientSQL">Requêteur SQL pour requeter les enregistrements</param>
        /// <param name="timeOut">Timeout de la requête SQL</param>
        /// <param name="isArreterSiErreur">Si l'on arrete si une erreur est retourné d'une requête SQL</param>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementUneRequeteSansCalculateur(string requete, ConnexionBaseDeDonnee connexionARequeter, IReadOnlyBaseDeDonnee baseDeDonnee, RequeteurClientSQL serviceRequeteurClientSQL, TimeSpan timeOut, bool isArreterSiErreur)
        {
            // An empty list of computed fields is passed, because this path does no formula
            // calculation.
            RetourAvecErreur retourErreurInit = serviceRequeteurClientSQL.InitialiserRequete(new ParametreRequeteurSQL(requete, connexionARequeter, baseDeDonnee, new List<int>(), timeOut, isArreterSiErreur));

            if (!retourErreurInit.IsOperationReussie)
            {
                return retourErreurInit.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            return RetourAvecErreurHelper.Create(serviceRequeteurClientSQL.EnumererEnregistrement());
        }

        /// <summary>
        /// Génère une liste d'enregistrement (une ligne pour chaque idcle de la table maitre).
        /// </summary>
        /// <param name="preparation">Préparation du moteur SQL qui contient les expressions SQL à écrire dans les requêtes</param>
        /// <param name="connexionARequeter">Connexion à la base de données à requeter</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="champsDestination">Liste des champs à récupérer</param>
        /// <param name="configuration">Configuration du serveur</param>
        /// <param name="filtreWhere">Filtre à appliquer sur les enregistrements.</param>
        /// <param name="filtreHaving">Filtre à appliquer sur les enregistrements agrégés.</param>
        /// <param name="isDistinct">distinct permet de supprimer les lignes en double</param>
        /// <param name="timeOut">Timeout de la requête SQL</param>
        /// <returns>Une liste d'enregistrements</returns>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementUneRequete(PreparationMoteurSQL preparation, ConnexionBaseDeDonnee connexionARequeter, IReadOnlyBaseDeDonnee baseDeDonnee, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IReadOnlyList<IFormuleExecutionBI<Champ>> champsANePasCalculer, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, bool isDistinct, Champ champAVoirValeur, bool isOrdonnerClePrimaire, ConfigurationServeur configuration, bool isAgreger, bool isRequeteSource, bool isRemonterProblemeFiltre, EnumTypeExecution execution, Func<bool> isDemandeAnnuler, TimeSpan timeOut)
        {
            // With no select fields no SQL is generated; the overload below then works from a
            // single empty record.
            if (preparation.ChampDansSelect.Count > 0)
            {
                RetourAvecErreur<string> retourRequêteSQL = GenererRequeteSQL(connexionARequeter, baseDeDonnee, preparation, filtreWhere, filtreHaving, isDistinct, isOrdonnerClePrimaire, isRequeteSource, execution);

                if (!retourRequêteSQL.IsOperationReussie)
                {
                    return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(retourRequêteSQL);
                }

                string? requêteSQL = retourRequêteSQL.Retour;
                if (requêteSQL != null)
                {
                    // The generated SQL is stored on the field so its query text can be shown.
                    if (champAVoirValeur != null)
                    {
                        champAVoirValeur.RequeteSQLVoirValeurChamp = requêteSQL;
                    }

                    return GenererListeEnregistrementUneRequete(preparation, requêteSQL, connexionARequeter, baseDeDonnee, champsDestination, champsANePasCalculer, filtreWhere, filtreHaving, configuration, isAgreger, isCalculerEnregistrements: true, isRemonterProblemeFiltre, isDemandeAnnuler, timeOut, execution.IsArreterSelectSiErreur());
                }
                else
                {
                    return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(Traduction.rs_ErreurLorsGenerationRequeteSQL, null);
                }
            }
            else
            {
                return GenererListeEnregistrementUneRequete(preparation, string.Empty, connexionARequeter, baseDeDonnee, champsDestination, champsANePasCalculer, filtreWhere, filtreHaving, configuration, isAgreger, isCalculerEnregistrements: true, isRemonterProblemeFiltre, isDemandeAnnuler, timeOut, execution.IsArreterSelectSiErreur());
            }
        }

        /// <summary>
        /// Génère une liste d'enregistrement (une ligne pour chaque idcle de la table maitre).
        /// </summary>
        /// <param name="preparation">Préparation du moteur SQL qui contient les expressions SQL à écrire dans les requêtes</param>
        /// <param name="requete">Requete SQL à executer</param>
        /// <param name="connexionARequeter">Connexion à la base de données à requeter</param>
        /// <param name="baseDeDonnee">Base de donnée dans laquelle on doit interroger la base de données</param>
        /// <param name="champsDestination">Liste des champs à récupérer</param>
        /// <param name="configuration">Configuration du serveur</param>
        /// <param name="filtreWhere">Filtre à appliquer sur les enregistrements.</param>
        /// <param name="filtreHaving">Filtre à appliquer sur les enregistrements agrégés.</param>
        /// <param name="timeOut">Timeout de la requête SQL</param>
        /// <param name="isArreterSiErreur">Si on doit arreter d'executer les requetes SQL dans le cas ou il y a une erreur ou non</param>
        /// <returns>Une liste d'enregistrements</returns>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementUneRequete(PreparationMoteurSQL preparation, string requete, ConnexionBaseDeDonnee connexionARequeter, IReadOnlyBaseDeDonnee baseDeDonnee, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IReadOnlyList<IFormuleExecutionBI<Champ>> champsANePasCalculer, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, ConfigurationServeur configuration, bool isAgreger, bool isCalculerEnregistrements, bool isRemonterProblemeFiltre, Func<bool> isDemandeAnnuler, TimeSpan timeOut, bool isArreterSiErreur)
        {
            IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements;

            if (preparation.ChampDansSelect.Count > 0)
            {
                if (connexionARequeter.ConnexionType == EnumConnexion.Undefined)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(null, string.Format(Traduction.rs_LaConnexionNEstPasConfiguree, connexionARequeter.Nom), null);
                }

                // A DelaiApresFermeture of -1 means no idle time; any other value is a number of
                // seconds.
                TimeSpan? idleTime = connexionARequeter.DelaiApresFermeture != -1 ? new TimeSpan(0, 0, connexionARequeter.DelaiApresFermeture) : null;
                RequeteurClientSQL retour = new RequeteurClientSQL(configuration, idleTime, timeOut);
                RetourAvecErreur retourErreurInit = retour.InitialiserRequete(new ParametreRequeteurSQL(requete, connexionARequeter, baseDeDonnee, preparation.ChampCalculeTelbeZa, timeOut, isArreterSiErreur));

                if (!retourErreurInit.IsOperationReussie)
                {
                    return retourErreurInit.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                }

                // Enumeration is lazy: the query rows are read only when the caller iterates the
                // result, and isDemandeAnnuler is checked while reading.
                enregistrements = retour.EnumererRequeteur(isDemandeAnnuler);
            }
            else
            {
                // No select fields: one empty record, sized for the computed fields, lets formula
                // fields still be calculated once.
                enregistrements = new List<RetourAvecListErreur<Enregistrement>>
                {
                    new RetourAvecListErreur<Enregistrement>(new Enregistrement(preparation.ChampCalculeTelbeZa.Count))
                };
            }


            if (isCalculerEnregistrements)
            {
                var calculateurWhere = new Calculateur(false, Traduction.rs_CalculateurFiltreWhere);
                var calculateurHaving = new Calculateur(false, Traduction.rs_CalculateurFiltreHaving);

                return EnumererCalculerEtFiltrerEnregistrements(enregistrements, preparation, filtreWhere, calculateurWhere, filtreHaving, calculateurHaving, champsDestination, champsANePasCalculer, isAgreger, isRemonterProblemeFiltre, isDemandeAnnuler);
            }

            return TraiterEnregistrementsApresRequete(enregistrements, true, preparation, champsDestination, isAgreger, filtreWhere, isDemandeAnnuler);
        }

        /// <summary>
        /// Requetage des enregistrements et calcul des formules utilisées comme filtre
        /// </summary>
        /// <param name="enregistrements">les enregistrements, non null</param>
        /// <param name="preparation">la préparation</param>
        /// <param name="filtreWhere">le filtre where</param>
        /// <param name="calculateurWhere">le calculateur where</param>
        /// <param name="filtreHaving">le filtre having</param>
        /// <param name="calculateurHaving">le calculateur having</param>
        /// <param name="champs">les champs</param>
        /// <param name="champsANePasCalculer">les champs à ne pas calculer, si null, aucun n'est exclu</param>
        /// <param name="isAgreger">agrège</param>
        /// <returns>la liste des enregistrements</returns>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> EnumererCalculerEtFiltrerEnregistrements(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, PreparationMoteurSQL preparation, IFiltreGroupeExecution filtreWhere, Calculateur calculateurWhere, IFiltreGroupeExecution filtreHaving, Calculateur calculateurHaving, IReadOnlyList<IFormuleExecutionBI<Champ>> champs, IReadOnlyList<IFormuleExecutionBI<Champ>> champsANePasCalculer, bool isAgreger, bool isRemonterProblemeFiltre, Func<bool> isDemandeAnnuler)
        {
            var preparationActuelle = preparation;
            // Conversion runs before the where calculator so that formulas and filters see typed
            // values.
            IEnumerable<RetourAvecListErreur<Enregistrement>> enregistretAFiltrer = enregistrements.Select(avecErreur => ConvertirEnregistrement(avecErreur, preparationActuelle));
            IEnumerable<RetourAvecListErreur<Enregistrement>>? retourEnregistrement;

            if (calculateurWhere != null)
            {
                List<ChampCalculateur>? champs1 = new List<ChampCalculateur>();

                foreach (var chp in preparationActuelle.ChampUtilises)
                {
                    // A field is excluded from calculation only when the same instance is in
                    // champsANePasCalculer; a null list excludes nothing.
                    bool isCalculer = champsANePasCalculer == null || champsANePasCalculer.All(chp1 => !ReferenceEquals(chp1, chp));

                    ChampCalculateur? c = new ChampCalculateur(chp, chp.FormuleBI, isCalculer, chp.Name);
                    champs1.Add(c);
                }

                retourEnregistrement = calculateurWhere.CalculerEtFiltrer(enregistretAFiltrer, champs1, filtreWhere, true, isRemonterProblemeFiltre, true);
            }
            else
            {
                retourEnregistrement = enregistretAFiltrer;
            }

            List<IFormuleExecutionBI<Champ>>? champsAvecLesChampsDuFiltreDansLesFormules = champs.ToList();
            // Fields used by the having filter are added to the processed fields so their values
            // exist when the filter runs. Distinct removes fields already selected.
            if (filtreHaving != null)
            {
                IEnumerable<IFormuleExecutionBI<Champ>>? champsDansHaving = FabriqueFormuleExecution.GetChampsFiltreInterne(filtreHaving);
                champsAvecLesChampsDuFiltreDansLesFormules.AddRange(champsDansHaving);
                champsAvecLesChampsDuFiltreDansLesFormules = champsAvecLesChampsDuFiltreDansLesFormules.Distinct().ToList();
            }

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>? retour = TraiterEnregistrementsApresRequete(retourEnregistrement, false, preparation, champsAvecLesChampsDuFiltreDansLesFormules, isAgreger, filtreWhere, isDemandeAnnuler);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            retourEnregistrement = retour.Retour;

            // The having filter runs after the aggregation in TraiterEnregistrementsApresRequete,
            // so it sees aggregated values.
            if (calculateurHaving != null && filtreHaving != null)
            {
                List<ChampCalculateur> champsPourHaving = champsAvecLesChampsDuFiltreDansLesFormules.ToList().Select(c => new ChampCalculateur(c, c.FormuleBI, false, c.Name)).ToList();
                retourEnregistrement = calculateurHaving.CalculerEtFiltrer(retourEnregistrement, champsPourHaving, filtreHaving, true, isRemonterProblemeFiltre, true);
            }

            // Records are finally reordered so that only the requested fields' order counts; the
            // extra having fields come after them.
            retourEnregistrement = OrdonnerEnregistrements(champsAvecLesChampsDuFiltreDansLesFormules.Select((item, index) => new MyIndexItem<IFormuleExecutionBI<Champ>>(item, index)).ToList(), champs, retourEnregistrement);
            retour = new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(retourEnregistrement);

            return retour;
        }


        /// <summary>
        /// Attention, génère une liste d'enregistrement Pivoté (une ligne contient plusierus ligne d'enregistrement = pour les modèle consolidé)
        /// </summary>
        /// <returns>Une liste d'enregistrements</returns>
        public static IEnumerable<RetourAvecListErreur<Enregistrement>> AssemblerEtCalculerConsolidation(IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>> enregistrementsAAssembler, IReadOnlyList<PreparationMoteurSQLConso> preparations, IReadOnlyCollection<IFormuleExecutionBI<Champ>> champDestination, IFormuleExecutionBI<Champ>? champARajouter, Func<IEnumerable<RetourAvecListErreur<Enregistrement>>, IEnumerable<RetourAvecListErreur<Enregistrement>>> calculer)
        {
            #region Prépare les requetes

            // Without champARajouter, records from each source are passed on as calculated.
            if (champARajouter == null)
            {
                //cas des conso normal (pas la montée de version des compteurs)
                foreach (RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>? enregistrements in enregistrementsAAssembler)
                {
                    if (!enregistrements.IsOperationReussie)
                    {
                        yield return new RetourAvecListErreur<Enregistrement>(enregistrements);
                        continue;
                    }

                    // Successful sources with no records are skipped silently.
                    if (enregistrements.Retour == null) continue;
                    IEnumerable<RetourAvecListErreur<Enregistrement>>? enregistrementCalcule = calculer(enregistrements.Retour);
                    foreach (RetourAvecListErreur<Enregistrement>? enregistrement in enregistrementCalcule)
                    {
                        yield return enregistrement;
                    }
                }

                yield break;
            }

            foreach (RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>? enregistrements in enregistrementsAAssembler)
            {
                if (!enregistrements.IsOperationReussie)
                {
                    yield return new RetourAvecListErreur<Enregistrement>(enregistrements);
                    continue;
                }

                if (enregistrements.Retour == null) continue;
                IEnumerable<RetourAvecListErreur<Enregistrement>>? enregistrementCalcule = calculer(enregistrements.Retour);
                foreach (RetourAvecListErreur<Enregistrement>? enregistrement in enregistrementCalcule)
                {
                    // Failed records are passed on unchanged and are not copied.
                    if (!enregistrement.IsOperationReussie)
                    {
                        yield return enregistrement;
                        continue;
                    }

                    if (enregistrement.Retour == null) continue;
                    // With champARajouter, each record is copied into a new one with one extra
                    // slot at the end, left empty for the added field. For example, 3 destination
                    // fields give 4 slots, with slot 3 unset.
                    int count = champDestination.Count;
                    Enregistrement newEnregistrement = new Enregistrement(count + 1);
                    for (int i1 = 0; i1 < count; i1++)
                    {
                        newEnregistrement[i1] = enregistrement.Retour[i1];
                    }

                    yield return new RetourAvecListErreur<Enregistrement>(newEnregistrement);
                }
            }
            #endregion Prépare les requetes
        }
        #endregion Récupération liste d'enregistrement

        #region Génération requête SQL
        /// <summary>
        /// Génère une requête SQL en vue de récupérer un certain nombre de champ
        /// </summary>
        /// <param name="connexion">Connexion permettant de transpiler la requete en fonction du moteur SQL.</param>
        /// <param name="filtreWhere">Filtre à appliquer sur les enregistrements.</param>
        /// <param name="filtreHaving">Filtre à appliquer sur les enregistrements agrégés.</param>
        /// <param name="preparation">Préparation du moteur SQL qui contient les expressions SQL à écrire dans les requêtes.</param>
        /// <param name="baseDeDonnee">Base dans laquelle on interroge la base de données.</param>
        /// <param name="isDistinct">Permet de supprimer les lignes dupliquées.</param>
        /// <param name="execution">Permet de gérer un certain nombre de paramètre dans l'exécution de la requête.</param>
        /// <param name="isOrdonnerClePrimaire">Ordonne par clé primaire.</param>
        /// <param name="isRequeteSource">Indique s'il s'agit d'une requête source.</param>
        public static RetourAvecErreur<string> GenererRequeteSQL(ConnexionBaseDeDonnee connexion, IReadOnlyBaseDeDonnee baseDeDonnee, IReadOnlyPreparationMoteurSQL preparation, IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving, bool isDistinct, bool isOrdonnerClePrimaire, bool isRequeteSource, EnumTypeExecution execution)
        {
            // Tables and select fields are checked before any SQL is built, so an empty
            // preparation returns a translated error instead of reaching MoteurSQL.
            if (preparation.Tables.Count == 0)
            {
                return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucuneTableDansPreparation);
            }

            if (preparation.ChampDansSelect.Count == 0)
            {
                return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucunChampPourSelectDansPreparation);
            }

            if (connexion != null)
            {
                return new MoteurSQL(preparation, connexion, baseDeDonnee, filtreWhere, filtreHaving, execution).GenererSQL(isDistinct, isOrdonnerClePrimaire, isRequeteSource);
            }

            // Without a connection the SQL cannot be written for a specific engine, so a failed
            // result with no SQL is returned.
            return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, false, null, null);
        }
        #endregion Génération requête SQL

        #region Conversion des valeurs SQl en objet .Net
        /// <summary>
        /// Conversion de la valeur du SQL par rapport au type passer en paramètre.
        /// </summary>
        /// <param name="value">Valeur en provenance des réquêtes SQL</param>
        /// <param name="enumChamp">Type de la valeur du paramètre</param>
        /// <returns>La valeur convertit.</returns>
        internal static object? ConvertirValeur(object? value, EnumChamp enumChamp)
        {
            if (value == null)
            {
                return null;
            }

            // Strings get special handling: an empty string means null, and the parsers below read
            // the trimmed text.
            bool editRply = Convert.GetTypeCode(value) == TypeCode.String;
            string editReply = string.Empty, editReplyc = string.Empty;

            if (editRply)
            {
                editReply = value as string;
                if (string.IsNullOrEmpty(editReply))
                {
                    return null;
                }

                editReplyc = editReply.Trim();
            }

            switch (enumChamp)
            {
                case EnumChamp.Texte:
                    return Convert.ToString(value);
                case EnumChamp.Entier:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case EnumChamp.Decimal:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case EnumChamp.DateHeure:
                case EnumChamp.Date:
                {
                    // The project date parser is tried first; if it fails, the invariant-culture
                    // conversion below may throw, and ConvertirEnregistrement catches that.
                    if (editRply && ConverterHelper.StrToDateTime(editReply, null).TryGetRetour(out DateTime? dateValue))
                        return dateValue;

                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }
                case EnumChamp.Heure:
                    if (editRply)
                    {
                        // A time column can arrive as a duration ("08:30") or as a full date-time
                        // string; both become a TimeSpan. Text that matches neither gives null,
                        // not an error.
                        if (TimeSpan.TryParse(editReplyc, CultureInfo.InvariantCulture, out TimeSpan timeSpan))
                        {
                            return timeSpan;
                        }

                        if (DateTime.TryParse(editReplyc, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                        {
                            return dateTime.TimeOfDay;
                        }

                        return (TimeSpan?)null;
                    }

                    if (value is DateTime date)
                    {
                        return date.TimeOfDay;
                    }

                    // Values that are neither strings nor DateTime are returned unconverted.
                    return value;

                case EnumChamp.Booleen:
                    if (editRply)
                    {
                        if (bool.TryParse(editReplyc, out bool BuleeanValue))
                            return BuleeanValue;

                        // Besides "true" and "false", the text "0" reads as false and "1" or "-1"
                        // as true. Any other text gives null.
                        if (editReplyc == "0") return false;

                        //On teste seulement un nombre limité de valeur du SGBD possibles suffisantes pour la plupart des cas
                        if (editReplyc.IsIn(new[] { "1", "-1" })) return true;

                        return (bool?)null;
                    }

                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }

            // A field type with no case here throws; callers that convert records turn this into a
            // per-value error.
            throw new ArgumentOutOfRangeException(nameof(enumChamp));
        }
        #endregion Conversion des valeurs SQl en objet .Net

        #region Méthodes de gestion après requête SQL

        /// <summary>
        /// Permet de recalculer les valeurs en retour du SQL.
        /// </summary>
        private static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> TraiterEnregistrementsApresRequete(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, bool isTransaction, PreparationMoteurSQL preparation, IReadOnlyList<IFormuleExecutionBI<Champ>> champs, bool isAgreger, IFiltreGroupeExecution? filtre, Func<bool> isDemandeAnnuler)
        {
            // Only the direct path converts here; in EnumererCalculerEtFiltrerEnregistrements the
            // values were already converted before the where filter.
            if (isTransaction)
            {
                //Les valeurs retournées du SQL sont converties dans le type des champs.
                enregistrements = enregistrements.Select(avecErreur => ConvertirEnregistrement(avecErreur, preparation));
            }

            //position de chaque champ de destination dans la requête
            List<IMyIndex<IFormuleExecutionBI<Champ>>> indexChampsDeLaRequete = new List<IMyIndex<IFormuleExecutionBI<Champ>>>();
            // One entry per destination field. A field beyond IndexChampDestDansRequete gets index
            // -1. This pairs ChampUtilises[i] with champs[i], so ChampUtilises must have at least
            // champs.Count entries.
            for (int i = 0; i < champs.Count; i++)
            {
                int indexDansRequete = -1;
                if (i < preparation.IndexChampDestDansRequete.Count)
                {
                    indexDansRequete = preparation.IndexChampDestDansRequete[i];
                }

                indexChampsDeLaRequete.Add(preparation.ChampUtilises[i].ToMyIndex(indexDansRequete));
            }

            enregistrements = OrdonnerEnregistrements(indexChampsDeLaRequete, champs, enregistrements);

            if (isAgreger)
            {
                bool isChampAgrege = preparation.ChampUtilises.Any(champ => champ.Agregation.IsAgreged());
                bool isChampNonAgrege = preparation.ChampUtilises.Any(champ => !champ.Agregation.IsAgreged());
                bool isFiltreAgrege = filtre != null && filtre.Enumerer().OfType<IFiltreExecution>().Any(filtreExecution => filtreExecution.Agregation.IsAgreged());

                // The single | binds tighter than &&, so this reads isChampAgrege &&
                // (isChampNonAgrege | isFiltreAgrege): grouping only happens when at least one
                // field is aggregated and either a plain field or an aggregated filter is present.
                if (isChampAgrege && isChampNonAgrege | isFiltreAgrege)
                {
                    List<RetourAvecListErreur<Enregistrement>> erreurs = new List<RetourAvecListErreur<Enregistrement>>();
                    // Failed records are moved into erreurs while the rest go to grouping.
                    // Grouping needs the whole sequence, so this point drains the lazy
                    // enumeration.
                    IEnumerable<Enregistrement> enregistrementsSansErreur = enregistrements.ToTAvecErreur(erreurs);

                    // The non-aggregated fields, keyed by their destination position, form the
                    // grouping key.
                    var champsRegroupement = IndexKeyedCollectionHelper.ToKeyedCollection<IReadOnlyChampTriHierarchique>(champs.EnumererAvecIndex(0).Where(index => !index.Element.Agregation.IsAgreged()).Select(index => index.Element.FormuleBI.ToMyIndex(index.Index)));
                    RetourAvecErreur<List<MyGroupe>> groupes = MoteurRegroupementEnregistrement.RegrouperEtAjouterValeurSansOccurence(enregistrementsSansErreur, champsRegroupement, 0, false, isDemandeAnnuler, false, false);

                    // When any record failed, only the collected record errors are returned; when
                    // only grouping failed, its error is returned. No aggregated rows are produced.
                    if (erreurs.Count != 0 || !groupes.IsOperationReussie)
                    {
                        if (erreurs.Count == 0)
                        {
                            return groupes.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                        }

                        return erreurs;
                    }

                    // The aggregated fields keep their destination positions, so each aggregated
                    // row has champs.Count values in the same order.
                    var champsAgreges = IndexKeyedCollectionHelper.ToKeyedCollection<IFormuleExecutionBI<Champ>>(champs.EnumererAvecIndex(0).Where(index => index.Element.Agregation.IsAgreged()));
                    enregistrements = MoteurAgregation.Agreger(groupes.Retour, champsAgreges, champs.Count, true, false).ToEnumerableRetourAvecListErreur();
                }
            }

            return RetourAvecErreurHelper.Create(enregistrements);
        }

        /// <summary>
        /// Convertie les données provenant du SQL pour les transformer en fonction des besoins de destination.
        /// </summary>
        /// <param name="enregistrements">Ensemble des enregistrements provenant de la base de données.</param>
        /// <param name="preparation">Préparation du moteur SQL.</param>
        private static RetourAvecListErreur<Enregistrement> ConvertirEnregistrement(RetourAvecListErreur<Enregistrement> enregistrements, PreparationMoteurSQL preparation)
        {
            if (!enregistrements.IsOperationReussie)
            {
                return enregistrements;
            }

            string? retourErreur = null;
            bool occurenceErreurSurUnChamps = false;
            for (int i = 0; i < enregistrements.Retour.Taille; i++)
            {
                object? value;
                try
                {
                    // Each value is converted to the type of the field at the same position, so
                    // record values must follow the ChampUtilises order.
                    value = ConvertirValeur(enregistrements.Retour[i], preparation.ChampUtilises[i].GetTypeAvecAgregation());
                }
                catch (Exception)
                {
                    occurenceErreurSurUnChamps = true;
                    if (retourErreur != null)
                    {
                        retourErreur += Environment.NewLine;
                    }

                    retourErreur += string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, enregistrements.Retour[i], preparation.ChampUtilises[i].GetTypeAvecAgregation());
                    value = null;
                }

                // Values are overwritten in place in the record received from the query.
                enregistrements.Retour[i] = value;
                if (occurenceErreurSurUnChamps)
                {
                    enregistrements.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_ProblemeChamp, preparation.ChampUtilises[i].Name, retourErreur), null));
                }
            }

            return enregistrements;
        }

        /// <summary>
        /// Récupère l'index du champ particulier dans la liste des champs.
        /// </summary>
        /// <param name="td">Table destination</param>
        /// <param name="sel">Champs dans le Select</param>
        /// <param name="chp">Champ conso pour trouver son index</param>
        private static int GetIndexChampDansSelect(TableDW td, IReadOnlyList<Champ> sel, ChampConso chp)
        {
            // Only the first source field that exists in the destination table is examined; the
            // method returns as soon as it is found, with or without a match.
            foreach (Champ item in chp.ChampSources)
            {
                ChampBase? ch = td.Champs.EnumererArbreChamp().GetByIdentifiant(item.Identifiant);
                if (ch == null) continue;

                int posChamp = sel.MyIndexOf<ChampBase>(ch);
                if (posChamp != -1)
                {
                    return posChamp;
                }

                // When the field instance is not in the select, the field is looked up by its SQL
                // name in the source model.
                Champ? champParNom = td.ModeleSource.EnumererChampDest<Champ>().GetByNomSQL(item.NomSQL);
                if (champParNom != null)
                {
                    return sel.MyIndexOf(champParNom);
                }

                return -1;
            }

            return -1;
        }

        /// <summary>
        /// Retourne une fonction qui ne calcule son résultat qu'au premier appel puis le réutilise.
        /// </summary>
        /// <param name="fonction">Fonction à appeler une seule fois</param>
        private static Func<T, TResult> MemoriserPremierResultat<T, TResult>(Func<T, TResult> fonction)
        {
            // The first argument fixes the result; later calls ignore their argument and return
            // the stored value, even if the first result was default.
            bool isCalcule = false;
            TResult resultat = default!;

            return valeur =>
            {
                if (!isCalcule)
                {
                    resultat = fonction(valeur);
                    isCalcule = true;
                }

                return resultat;
            };
        }

        /// <summary>
        /// Indique si les valeurs de l'enregistrement sont déjà dans l'ordre des champs.
        /// </summary>
        /// <param name="indexChamps">Liste des index des champs dans la requête</param>
        /// <param name="champs">Champs de destination</param>
        /// <param name="enregistrement">Enregistrement à vérifier</param>
        private static bool EstDejaOrdonne(IReadOnlyList<IMyIndex<IFormuleExecution>> indexChamps, IReadOnlyCollection<IFormuleExecution> champs, Enregistrement enregistrement)
        {
            // A record with a different number of values than fields is never treated as ordered.
            if (champs.Count == enregistrement.Taille)
            {
                // Each field at position i must be the exact same instance as the entry whose
                // Index is i. First throws if no entry has that Index.
                return champs.Select((item, index) => (item, index)).All(i => indexChamps.First(index1 => i.index == index1.Index).Element == i.item);
            }

            return false;
        }

        /// <summary>
        /// Trie les enregistrements et les valeurs d'enregistrements en fonction d'un index.
        /// </summary>
        /// <param name="indexChamps">Liste des index des champs dans la requête</param>
        /// <param name="champs">Champs de destination</param>
        /// <param name="enregistrements">Enregistrements à retrier</param>
        private static IEnumerable<RetourAvecListErreur<Enregistrement>> OrdonnerEnregistrements(IReadOnlyList<IMyIndex<IFormuleExecution>> indexChamps, IReadOnlyCollection<IFormuleExecution> champs, IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements)
        {
            // The predicate is built once and shared by every record in the sequence.
            Func<Enregistrement, bool> isDejaOrdonne = CreerPredicatEstDejaOrdonne(indexChamps, champs);

            return enregistrements.Select(item => OrdonnerEnregistrement(indexChamps, champs, item, isDejaOrdonne));
        }

        /// <summary>
        /// Trie les valeurs d'un enregistrement en fonction d'un index.
        /// </summary>
        /// <param name="indexChamps">Liste des index des champs dans la requête</param>
        /// <param name="champs">Champs de destination</param>
        /// <param name="enregistrementAvecErreur">Enregistrement à retrier</param>
        /// <param name="isDejaOrdonne">Indique si l'enregistrement est déjà dans l'ordre</param>
        private static RetourAvecListErreur<Enregistrement> OrdonnerEnregistrement(IReadOnlyList<IMyIndex<IFormuleExecution>> indexChamps, IReadOnlyCollection<IFormuleExecution> champs, RetourAvecListErreur<Enregistrement> enregistrementAvecErreur, Func<Enregistrement, bool> isDejaOrdonne)
        {
            // A failed record that carries no values is passed on as is; a failed record that
            // still has values is reordered like any other.
            if (!enregistrementAvecErreur.IsOperationReussie && (object)enregistrementAvecErreur.Retour == null)
            {
                return enregistrementAvecErreur;
            }

            // Records already in destination order are returned unchanged, which skips allocating
            // a new array.
            if (isDejaOrdonne(enregistrementAvecErreur.Retour))
            {
                return enregistrementAvecErreur;
            }

            // Builds a new value array in destination-field order: slot i takes the query value at
            // indexChamps[i].Index. For example, indexes [2, 0, 1] on values [a, b, c] give [c, a,
            // b].
            object?[] valeurs = new object[champs.Count];
            for (int i = 0; i < champs.Count; i++)
            {
                int index = indexChamps[i].Index;

                // Vérifier que l'index est dans les bornes du tableau des retours
                if (index >= enregistrementAvecErreur.Retour.Taille)
                {
                    throw new MyCore.FW.Classe.InterneException("Incohérence entre table des valeurs et table des champs.");
                }

                valeurs[i] = enregistrementAvecErreur.Retour[index];
            }

            // Replaces the values in place, so the caller's record object now holds them in
            // destination order.
            enregistrementAvecErreur.Retour.SetTableau(valeurs);
            return enregistrementAvecErreur;
        }
        #endregion Méthodes de gestion après requête SQL
    }
}
