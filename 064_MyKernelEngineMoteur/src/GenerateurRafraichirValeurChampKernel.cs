using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.Engine.Moteur
{
    /// <summary>
    /// Builds the list of values a report field can take. The source depends on the case: a local
    /// file when there is no connection, the data warehouse for CACHE or DW execution, the
    /// consolidated generator for infocentre ChampConso fields, and otherwise a multi-query or
    /// simple model query.
    /// </summary>
    public static class GenerateurRafraichirValeurChampKernel
    {


        /// <summary>
        /// Returns an error result rather than throwing, except when modele is null. The query
        /// field is always the first formula, so its value is column 0 of each record. The count,
        /// when requested, comes next. Every generator gets a cancellation callback that never
        /// cancels.
        /// </summary>
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeurChamp(
            Modele modele,
            IReadOnlyBaseDeDonnee baseDeDonnee,
            Champ champ,
            FiltreGroupe filtre,
            bool isDistinct,
            bool isAjouterCount,
            bool isMultiReport,
            GestionnaireFichierSource gestionnaire,
            ConfigurationServeur configuration,
            EnumTypeExecution execution)
        {
            if (modele == null)
            {
                throw new InterneException("B34WT1GROF3EJX");
            }
            IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner = modele.GetProjet();
            ConnexionBaseDeDonnee connexionBdd;
            if (modele.IsRequeteSurDW(execution))
            {
                connexionBdd = modele.GetProjet().GetDatawarehouse();
            }
            else
            {
                connexionBdd = modele.GetConnexionBaseDeDonneeModele(execution);
                if (connexionBdd != null)
                {
                    // If any CData database of the model connection has not connected, the method
                    // stops here and returns the authentication error, before any formula is
                    // generated.
                    if (connexionBdd.BaseDeDonnees.OfType<BaseDeDonneeCDataBase>().Where(i => i.IsOAuth2 && (i.TokenOAuth == null || i.TokenOAuth.IsVide())).Any())
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                            null,
                            Traduction.rs_EchecAuthentificationBddVeuillezVerifierProprietesConnexion);
                    }
                }

                // The connection is cloned for this query, so the chosen database must be looked
                // up again inside the clone by its Identifiant. Otherwise the query would run
                // against a database that belongs to the uncloned connection.
                connexionBdd = connexionBdd?.GetConnexionClonedPourRequete(modele);
                BaseDeDonnee curBaseDeDonnee = (BaseDeDonnee)baseDeDonnee;
                if (curBaseDeDonnee != null && connexionBdd != null)
                {
                    curBaseDeDonnee = connexionBdd.BaseDeDonnees.FirstOrDefault(i => i.Identifiant == curBaseDeDonnee.Identifiant);
                    // If the clone has no database with the same Identifiant, the caller's
                    // baseDeDonnee is kept as it was.
                    if (curBaseDeDonnee != null)
                    {
                        baseDeDonnee = curBaseDeDonnee;
                    }
                }
            }

            // This is false when there is no connection, as for file models. All formula
            // generation below then runs without SQL function translation.
            bool isTraductionFonctionSQL = connexionBdd != null && connexionBdd.IsTraductionFonctionSQL;
            if (champ.FormuleTelbeZa == null)
            {
                // Only success is checked here. The generated formula is not kept, and a failure
                // stops the whole refresh.
                IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourIntermediaire = ExecutionHelper.GenererFormulesChampsCalculed(champ, false, true, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQL, execution);
                if (!retourIntermediaire.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                        null,
                        Traduction.rs_IncidentSurvenu,
                        retourIntermediaire.MessageErreur);
                }
            }

            List<IFormuleExecutionBI<Champ>> formules = new List<IFormuleExecutionBI<Champ>>();
            EnumCalcul enumCalcul = EnumCalcul.Aucun;
            ChampFormuleExecutionBI<Champ> champQuery;
            if (champ.FormuleTelbeZa != null)
            {
                enumCalcul = ExecutionHelper.DetermineTypeCalcul(champ, champ.FormuleTelbeZa, false, true, champ.Owner, isTraductionFonctionSQL, execution);
            }

            champQuery = new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, enumCalcul);
            formules.Add(champQuery);
            ChampFormuleExecutionBI<Champ> champCount = null;
            if (isAjouterCount)
            {
                // The count is computed as CALCUL unless the model is an infocentre model. For
                // other models it is also POST_CALCUL when a database is given and the field is
                // not CALCUL. For example, a non-infocentre model with no database gives CALCUL,
                // and an infocentre model always gives POST_CALCUL.
                bool isCountSurCalcul = modele.GetTypeModele() != EnumTypeModele.Conso && (baseDeDonnee == null || enumCalcul == EnumCalcul.Interne);
                EnumCalcul typeCalculCount = isCountSurCalcul ? EnumCalcul.Interne : EnumCalcul.SQL;
                // The wrapper allows SQL calculation only when the count is POST_CALCUL. It is the
                // inverse of isCountSurCalcul.
                Champ champCountBase = ChampHelper.CreerChampCount(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(modele, true, "Count", true, null, 6), typeCalculCount, new ChampOwnerWrapper(champ.Owner, !isCountSurCalcul));
                
                IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourIntermediaire = ExecutionHelper.GenererFormulesChampsCalculed(champCountBase, false, true, false, tableCorrespondanceOwner, isTraductionFonctionSQL, execution);
                if (!retourIntermediaire.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                        null,
                        Traduction.rs_IncidentSurvenu,
                        retourIntermediaire.MessageErreur);
                }

                champCount = new ChampFormuleExecutionBI<Champ>(champCountBase, champCountBase.FormuleTelbeZa, champCountBase.Agregation, typeCalculCount);
                formules.Add(champCount);
            }

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retour;
            // Without a connection, the model is taken to be a file model. The cast throws if it
            // is any other kind of model.
            if (connexionBdd == null)
            {
                ModeleFichier modeleFichier = (ModeleFichier)modele;
                IdentifiantConnexion identifiantConnexion = null;
                Projet projet = modeleFichier.GetProjet();
                if (modeleFichier.Configuration.AccesFichier is AccesLocal accesLocal)
                {
                    // Only an absolute local path takes the project's connection identifier. A
                    // relative path leaves it null.
                    if (!accesLocal.IsCheminFichierRelatif())
                    {
                        identifiantConnexion = projet?.IdentifiantConnexion;
                    }

                    RetourAvecErreur<GestionnaireFichierSource> retourGestionnaire = GestionnaireFichierSource.Creer(projet, modeleFichier);
                    if (!retourGestionnaire.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                            null,
                            Traduction.rs_IncidentSurvenu,
                            retourGestionnaire.MessageErreur);
                    }

                    // For local access, the caller's gestionnaire is replaced by one built for
                    // this model. For other access types, the caller's gestionnaire is used
                    // unchanged.
                    gestionnaire = retourGestionnaire.Retour;
                }

                retour = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(
                    modeleFichier,
                    identifiantConnexion,
                    formules,
                    filtre,
                    null,
                    isDistinct,
                    gestionnaire,
                    configuration,
                    false,
                    () => false);
            }
            else if (execution == EnumTypeExecution.Report && modele.IsRequeteSurDW(execution))
            {
                ConnexionBaseDeDonnee baseDeDonneeDW = modele.GetProjet().GetDatawarehouse();
                // The cache query always uses the first database of the data warehouse connection.
                // The connection must therefore hold at least one database.
                BaseDeDonnee baseDeDonneeSansJoinOuRawSql = baseDeDonneeDW.BaseDeDonnees[0];
                retour = GenerateurListeEnregistrementKernel.GenererListeEnregistrementModeleSimple(
                    modele,
                    baseDeDonneeDW,
                    baseDeDonneeSansJoinOuRawSql,
                    formules,
                    null,
                    filtre,
                    null,
                    isDistinct,
                    champ,
                    false,
                    configuration,
                    true,
                    false,
                    false,
                    execution,
                    () => false);
            }
            else if (execution == EnumTypeExecution.RequeteDW)
            {
#if MULTI_REQUETE
                if (modele.IsSourceMultiRequete)
                {
                    retour = GenerateurListeEnregistrementMultiRequete.GenererListeEnregistrementMultiRequete(
                        modele,
                        baseDeDonnee,
                        formules,
                        filtre,
                        null,
                        isDistinct,
                        connexionBdd,
                        false,
                        configuration,
                        execution,
                        () => false);
                }
                else
#endif
                {
                    retour = GenerateurListeEnregistrementKernel.GenererListeEnregistrementModeleSimple(
                        modele,
                        connexionBdd,
                        baseDeDonnee,
                        formules,
                        null,
                        filtre,
                        null,
                        isDistinct,
                        champ,
                        false,
                        configuration,
                        true,
                        false,
                        false,
                        execution,
                        () => false);
                }
            }
#if MODELE_CONSO_INTRA_SOURCE
            else if (modele.GetTypeModele() == EnumTypeModele.MODELE_INFOCENTRE && champ is ChampConso)
            {
                if (filtre != null)
                {
                    // Only leaf filters, those with no sub-filters, get a formula. The fields of
                    // each leaf formula are added to the query so that the consolidated model can
                    // resolve them.
                    foreach (Filtre filtreSelf in filtre.Enumerer().OfType<Filtre>().Where(i => !i.Filtres.Any()))
                    {
                        RetourAvecErreur retourFormule = MyKernel.BI.Execution.Helper.ExecutionHelper.GenererFormuleFiltre(filtreSelf, new ContainerGenerateurIdentifiantChamp(modele), modele, tableCorrespondanceOwner, true, isTraductionFonctionSQL, execution);
                        if (!retourFormule.IsOperationReussie)
                        {
                            return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                                retourFormule);
                        }

                        if (filtreSelf.FormuleTelbeZa != null)
                        {
                            foreach (FormuleChamp formuleChamp in filtreSelf.FormuleTelbeZa.EnumererFormulesChamp())
                            {
                                formules.Add(formuleChamp.Champ.ToChampFormule<Champ>());
                            }
                        }
                    }
                }

                if (champQuery.FormuleTelbeZa != null)
                {
                    foreach (FormuleChamp formuleChamp in champQuery.FormuleTelbeZa.EnumererFormulesChamp())
                    {
                        formules.Add(formuleChamp.Champ.ToChampFormule<Champ>());
                    }
                }

                // This sequence is lazy and is evaluated again on each Contains call below. Each
                // used source field is mapped to its field in the DW destination table. The result
                // is null when that table is missing.
                IEnumerable<Champ> enumererChampDest = formules.Where(i => !i.IsChampAgregation).SelectMany(i => i.EnumererChampSourceUtilise()).Where(i => !i.IsChampAgregation).Select(i => (Identifiant: i.ChampSourceFinal.Identifiant, Table: i.TableOwner.ModeleSource.GetTableDestinationPourCreerDW())).Select(i => i.Table?.GetChampByIdentifiant<Champ>(i.Identifiant));
                foreach (TableDW tableDW in modele.Tables.OfType<TableDW>())
                {
                    // Ne pas couper le DW pour avoir la bonne structure au niveau des tables.
                    if (!((ModeleConso)modele).IsRequeterDW(tableDW))
                    {
                        IEnumerable<Champ> enumererChampsSourcesUtilises = tableDW.ModeleSource.GetChampDestinationPourCreerDW().Where(i => !i.IsChampAgregation && enumererChampDest.Contains(i));
                        // Ajouter uniquement les champs requetés sinon tous les champs de la source sont ajoutés.
                        foreach (Champ champASourceDW in enumererChampsSourcesUtilises)
                        {
                            // Only the success of this generation is checked. The result is
                            // discarded, and the first failure ends the refresh.
                            IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourGenerationSourceDw = MyKernel.BI.Execution.Helper.ExecutionHelper.GenererFormulesChampsCalculed(
                                champASourceDW,
                                false,
                                true,
                                isMultiReport,
                                tableCorrespondanceOwner,
                                isTraductionFonctionSQL,
                                execution);
                            if (!retourGenerationSourceDw.IsOperationReussie)
                            {
                                return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
                                    null,
                                    Traduction.rs_IncidentSurvenu,
                                    retourGenerationSourceDw.MessageErreur);
                            }
                        }
                    }
                }

                // champCount is passed separately so the consolidated generator can recognise the
                // count column among the formules.
                retour = GenerateurListeEnregistrementKernel.GenererListeEnregistrementModeleConso(
                    (ModeleConso)modele,
                    baseDeDonnee,
                    formules,
                    filtre,
                    null,
                    isDistinct,
                    configuration,
                    false,
                    execution,
                    () => false,
                    champCount);
            }
#endif
#if MULTI_REQUETE
            else if (modele.IsSourceMultiRequete)
            {
                retour = GenerateurListeEnregistrementMultiRequete.GenererListeEnregistrementMultiRequete(
                    modele,
                    baseDeDonnee,
                    formules,
                    filtre,
                    null,
                    isDistinct,
                    connexionBdd,
                    false,
                    configuration,
                    execution,
                    () => false);
            }
#endif
            else
            {
                retour = GenerateurListeEnregistrementKernel.GenererListeEnregistrementModeleSimple(
                    modele,
                    connexionBdd,
                    baseDeDonnee,
                    formules,
                    null,
                    filtre,
                    null,
                    isDistinct,
                    champ,
                    false,
                    configuration,
                    true,
                    false,
                    false,
                    execution,
                    () => false);
            }

            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(retour);
            }

            // Blank values in the first column are replaced with the "empty" label so the value
            // list never shows a blank entry.
            return RetourAvecErreurHelper.Create(ComblerEnregistrementNull(retour.Retour, true));
        }

        /// <summary>
        /// The Select is deferred, so the replacement happens each time the result is enumerated.
        /// It changes the records in place. Only column 0 of successful records is touched, and
        /// failed records are returned unchanged.
        /// </summary>
        public static IEnumerable<RetourAvecListErreur<Enregistrement>> ComblerEnregistrementNull(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, bool isComblerAvecVide)
        {
            if (isComblerAvecVide)
            {
                return enregistrements.Select((enregistrement) =>
                {
                    // ToSecureString lets a null value count as blank, the same as an empty
                    // string.
                    if (enregistrement.IsOperationReussie && string.IsNullOrEmpty(enregistrement.Retour[0].ToSecureString()))
                    {
                        enregistrement.Retour[0] = Traduction.rs_Vide;
                    }

                    return enregistrement;
                });
            }

            return enregistrements;
        }

        /// <summary>
        /// Forwards everything to the wrapped owner except two members. IsAutoriserCalculSQL
        /// returns the value fixed at construction, whatever the execution type. IsModeleCharged
        /// always returns false.
        /// </summary>
        private sealed class ChampOwnerWrapper : IChampOwner, IIdentifiable
        {
            private readonly IChampOwner _champOwner;
            private readonly bool _isAutoriserCalculSQL;

            public ChampOwnerWrapper(IChampOwner champOwner, bool isAutoriserCalculSQL)
            {
                _champOwner = champOwner;
                _isAutoriserCalculSQL = isAutoriserCalculSQL;
            }

            public string Identifiant
            {
                get
                {
                    return _champOwner.Identifiant;
                }
            }

            public bool IsUtiliseDoubleCrochet
            {
                get
                {
                    return _champOwner.IsUtiliseDoubleCrochet;
                }
            }

            public bool IsSourceMultiRequete
            {
                get
                {
                    return _champOwner.IsSourceMultiRequete;
                }
            }

            public IEnumerable<T> EnumererChampSource<T>(string identifiant) where T : class, IChampBase
            {
                return _champOwner.EnumererChampSource<T>(identifiant);
            }

            public T GetChampByIdentifiant<T>(string identifiant) where T : class, IChampBase
            {
                return _champOwner.GetChampByIdentifiant<T>(identifiant);
            }

            public T GetChampDestByIdentifiant<T>(string identifiant) where T : class, IChampBase
            {
                return _champOwner.GetChampDestByIdentifiant<T>(identifiant);
            }

            public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
            {
                return _champOwner.EnumererChampDest<T>();
            }

            public bool IsAjouterDoubleCrochet(IChampBase champ)
            {
                return _champOwner.IsAjouterDoubleCrochet(champ);
            }

            public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs)
            {
                return _champOwner.IsChampsRequetesDifferentes(champs);
            }

            /// <summary>
            /// The execution argument is ignored. The answer is decided once, when the count field
            /// is created.
            /// </summary>
            public bool IsAutoriserCalculSQL(EnumTypeExecution execution)
            {
                return _isAutoriserCalculSQL;
            }

            public string GetConnexionName()
            {
                return _champOwner.GetConnexionName();
            }

            public string GetModelName()
            {
                return _champOwner.GetModelName();
            }

            public string GetModelFullName()
            {
                return _champOwner.GetModelFullName();
            }

            public DateTime? GetETLDate()
            {
                return _champOwner.GetETLDate();
            }

            public DateTime? GetETLDateOK()
            {
                return _champOwner.GetETLDateOK();
            }

            /// <summary>
            /// This always reports the model as not loaded, whatever the wrapped owner would say.
            /// </summary>
            public bool IsModeleCharged()
            {
                return false;
            }
        }
    }
}
