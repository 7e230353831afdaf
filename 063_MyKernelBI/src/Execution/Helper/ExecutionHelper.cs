using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Helper
{
    /// <summary>
    /// Classe utilitaire permettant générer les informations utiles à l'exécution du modèle.
    /// </summary>
    public static partial class ExecutionHelper
    {
        /// <summary>
        /// Génère la formule TelbeZa pour un groupe de filtre ainsi que pour les filtres enfants.
        /// </summary>
        /// <param name="generateur"></param>
        /// <param name="groupe">groupe pour lequel il faut générer la formule</param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="tableCorrespondanceOwner">Gestionnaire de correspondance de champs interne utilisé pour la résolution de formules</param>        
        /// <param name="isAutoriseCalculSQL">Indique si le modèle autorise le calcul SQL</param>
        /// <param name="isTraductionFonctionSQLPossible">True si le type de connexion utilisée peut traduire des expressions TelbeZa en expression SQL</param>
        /// <param name="execution">le type d'execution lors de l'usage du résultat</param>
        public static RetourAvecErreur GenererFormuleFiltreGroupe(FiltreGroupe groupe, ContainerGenerateurIdentifiantChamp generateur, IChampOwner gestionnaireChamp, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isAutoriseCalculSQL,bool isTraductionFonctionSQLPossible,EnumTypeExecution execution)
        {
            // Only active filters are interpreted. The first filter that fails to compile stops
            // the loop, so later filters keep whatever formula they had before.
            foreach (Filtre filtre in groupe.Enumerer().OfType<Filtre>().GetActifs())
            {
                if (gestionnaireChamp != null && filtre.Champ != null)
                {
                    // Calculated fields used by the filter are generated first, with spreadsheet
                    // calculation refused and SQL allowed, so the filter formula can refer to
                    // them. The returned result is not checked here; a field error comes back
                    // later through the filter's own interpretation.
                    GenererFormulesChampsCalculed(filtre.Champ, false, true, gestionnaireChamp, false,tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution);
                }
                RetourAvecErreur retour = GenererFormuleFiltre(filtre, generateur, gestionnaireChamp,tableCorrespondanceOwner, isAutoriseCalculSQL, isTraductionFonctionSQLPossible, execution);
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }

            // Resets every filter of the group, active or not, to Aucun. DetermineTypeCalcul only
            // re-evaluates filters still marked Aucun in an And group, so this reset must stay
            // between the per-filter generation and the group decision.
            groupe.Enumerer().OfType<Filtre>().ForEach(x => x.Calcul = EnumCalcul.Aucun);

            // The group decides last because an Or group fixes one calculation mode for all its
            // children together, which a single filter cannot see on its own.
            DetermineTypeCalcul(groupe,execution,isAutoriseCalculSQL, isTraductionFonctionSQLPossible);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Génère la formule TelbeZa pour un Filtre
        /// </summary>
        /// <param name="filtre"></param>
        /// <param name="generateur"></param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="tableCorrespondanceOwner">Gestionnaire de correspondance de champs interne utilisé pour la résolution de formules</param>        
        /// <param name="isAutoriseCalculSQL">Indique si le modèle autorise le calcul SQL</param>
        /// <param name="isTraductionFonctionSQLPossible">True si le type de connexion utilisée peut traduire des expressions TelbeZa en expression SQL</param>
        /// <param name="execution">le type d'execution lors de l'usage du résultat</param>
        public static RetourAvecErreur GenererFormuleFiltre(Filtre filtre, ContainerGenerateurIdentifiantChamp generateur, IChampOwner gestionnaireChamp, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isAutoriseCalculSQL, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution)
        {
            // Number and date formats are only available when the owner is a file model. For any
            // other owner both stay null and the interpreter gets no culture hints.
            ModeleFichier gestionnaireChampModeleFichier = gestionnaireChamp as ModeleFichier;
            IRetourAvecErreur<FormuleBase> retour =
                Interpreteur.Interpreter(
                                          filtre.TexteFormuleTelbeZa,
                                          TypeExecutionHelper.IsAutorisePreviousRecord(execution),
                                          generateur,
                                          gestionnaireChamp,
                                          tableCorrespondanceOwner,
                                          gestionnaireChampModeleFichier?.GetNumberFormatInfo(),
                                          gestionnaireChampModeleFichier?.GetDateTimeFormatInfo(),
                                          filtre.Agregation);
            if (retour.IsOperationReussie)
            {
                // The negation flag of the filter is folded into the stored formula, so later
                // consumers must not apply it a second time.
                filtre.FormuleTelbeZa = FormuleBIHelper.ApplyNegation(filtre, retour.Retour);

                // The value is cleared before the call, so the decision below always starts from
                // Aucun and never reuses an earlier mode.
                filtre.Calcul = EnumCalcul.Aucun;

                DetermineTypeCalcul(filtre,execution, isAutoriseCalculSQL, isTraductionFonctionSQLPossible);

                return RetourAvecErreur.OperationReussie;
            }
            // The error text holds the formula with its field owner, the interpreter message and
            // then the original text, separated by line breaks. Unlike GenererFormule, nothing is
            // written to the console here.
            return new RetourAvecErreur(false,
                                        $"{filtre.TexteFormuleTelbeZa.TexteOrigine}{Environment.NewLine}{retour.MessageErreur}{Environment.NewLine}{GalroVik.Properties.Resources.ErreurCompilation}{filtre.TexteFormuleTelbeZa.TexteOrigine}", null, false);
        }

        /// <summary>
        /// Génère la formule telbeza pour un champ calculé ainsi que pour ses champs sources (récursif)
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="isAutoriserCalculTableur"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="isMultiReport"></param>
        /// <param name="tableCorrespondanceOwner"></param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        /// <param name="execution"></param>
        /// <returns></returns>
        public static IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> GenererFormulesChampsCalculed(Champ champ, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, bool isMultiReport, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution)
        {
            // Convenience overload: the field's own owner acts as the field manager, and recursion
            // into used fields stays on (the default).
            return GenererFormulesChampsCalculed(champ, isAutoriserCalculTableur, isAutoriseCalculSQL, champ.Owner, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution);
        }

        /// <summary>
        /// Génère la formule telbeza pour un champ calculé ainsi que pour ses champs sources (récursif)
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="isAutoriserCalculTableur"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="isMultiReport"></param>
        /// <param name="tableCorrespondanceOwner"></param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        /// <param name="execution"></param>
        /// <param name="isBesoinCalculeRecursif">Indique si les champs utilisés par la formule doivent aussi être générés</param>
        /// <returns></returns>
        public static IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> GenererFormulesChampsCalculed(Champ champ, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, IChampOwner gestionnaireChamp, bool isMultiReport, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution, bool isBesoinCalculeRecursif = true)
        {
            // Spreadsheet calculation needs both the caller's permission and the field's own
            // permission. This narrowed value is what gets passed down to every recursive call.
            bool isAutoriseCalculTableur = isAutoriserCalculTableur && champ.IsCalculTableurAutorised;

            // In a report run over a model already loaded in memory, the field's values already
            // exist, so nothing is computed and no formula is generated.
            if (execution == EnumTypeExecution.Report
                && champ.Owner.IsModeleCharged())
            {
                champ.Calcul = EnumCalcul.Aucun;
            }
            else if (GestionnaireElementSourceChampHelper.IsChampCalculed(champ, execution))
            {
                IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourGenerationFormule =
                    GenererFormule(champ, isAutoriseCalculTableur, isAutoriseCalculSQL, gestionnaireChamp, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution, isBesoinCalculeRecursif);
                if (RetourAvecErreurHelper.TryGetRetour(retourGenerationFormule, out IFormuleExecutionBI<IFormuleBI> formuleBISQL)
                        && formuleBISQL.Calcul == EnumCalcul.SQL)
                {
                    // A result chosen for SQL without an interpreted formula breaks the model's
                    // own rules and is raised as an exception instead of a returned error.
                    if (formuleBISQL.FormuleTelbeZa == null)
                    {
                        throw new InterneException(MyKernel.BI.Client.MyResources.MyModelInconsistant, champ.TexteFormule.TexteOrigine, champ.Nom); ;
                    }
                    // A SQL formula that refers to any field other than the field's own source
                    // cannot be merged into the source column, so both the execution result and
                    // the field are moved to in-memory calculation. A formula that is exactly the
                    // source field stays SQL.
                    if (formuleBISQL.FormuleTelbeZa.EnumererFormulesChamp().Any(x => x.Champ != champ.ChampSource))
                    {
                        formuleBISQL.SetCalculInterne();

                        champ.Calcul = EnumCalcul.Interne;
                    }
                }

                return retourGenerationFormule;
            }
            else
            {
                // A field that has no formula and no source field keeps its current calculation
                // mode and is returned as it is.
                if (champ.ChampSource != null)
                {
                    champ.Calcul = EnumCalcul.Aucun;

                    // si le champ du modele doit etre recalcule alors les champs sources du fichier doivent etre consideres comme non calculablent en TelbeZa
                    // si le champ du model lie une source SQL et sa column n'existe pas alors le champ doit etre egalemnt recalcule en TelbeZa
                    // sauf en gestion multireport, le champs du fichier doit bien lie avec la source SQL
                    if (gestionnaireChamp != null)
                    {
                        // There are two ways to force recalculation in memory. The first is a
                        // source that is itself calculated while the manager has no destination
                        // field with this identifier. The second is a multi-report run where the
                        // manager has the source's identifier but the field belongs to another
                        // owner.
                        if ((GestionnaireElementSourceChampHelper.IsChampCalculed(champ.ChampSource, execution) && gestionnaireChamp.GetChampDestByIdentifiant<Champ>(champ.Identifiant) == null)
                            || (isMultiReport && gestionnaireChamp.GetChampDestByIdentifiant<Champ>(champ.ChampSource.Identifiant) != null && champ.Owner != gestionnaireChamp))
                        {
                            champ.Calcul = EnumCalcul.Interne;
                            // With no formula text, the field is given a formula that simply
                            // references its source, so that GenererFormule has something to
                            // interpret.
                            if (string.IsNullOrEmpty(champ.TexteFormule.TexteOrigine))
                            {
                                champ.TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(champ.ChampSource), champ.TexteFormule.Langue, champ.Owner);
                            }
                            return GenererFormule(champ, isAutoriseCalculTableur, isAutoriseCalculSQL, gestionnaireChamp, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution, isBesoinCalculeRecursif);
                        }
                    }

                    // In a multi-report run, a field owned by the manager itself reads its source
                    // directly. Its current FormuleTelbeZa is returned without being generated
                    // again.
                    if (isMultiReport && champ.Owner == gestionnaireChamp)
                    {
                        champ.Calcul = EnumCalcul.Aucun;
                        return RetourAvecErreurHelper.Create<IFormuleExecutionBI<IFormuleBI>>(new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, EnumCalcul.Aucun));
                    }

                    // The source field is handled recursively with the same SQL setting (without
                    // SQL it can only be calculated internally). The field itself stays Aucun and
                    // returns its existing formula further down.
                    IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourSource = GenererFormulesChampsCalculed(champ.ChampSource, isAutoriseCalculTableur, isAutoriseCalculSQL, gestionnaireChamp, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution);
                    if (!retourSource.IsOperationReussie)
                    {
                        return retourSource;
                    }
                }
            }

            // This result carries whatever FormuleTelbeZa the field already holds, which may be
            // null when nothing was generated down this path.
            return RetourAvecErreurHelper.Create<IFormuleExecutionBI<IFormuleBI>>(new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul));
        }

        /// <summary>
        /// Détermine le type de calcul d'une formule
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="formule"></param>
        /// <param name="isAutoriserCalculTableur"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        /// <param name="execution"></param>
        public static EnumCalcul DetermineTypeCalcul(Champ champ, FormuleBase formule, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, IChampOwner gestionnaireChamp, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution)
        {
            // The modes are tried in a fixed order: merging with the source, then spreadsheet,
            // then SQL, then in memory, and finally Inconnu when none of them fits.
            if (isAutoriseCalculSQL)
            {
                // gestion de la fusion avec la source
                // si le champ a une formule = a sa source, sa source n'est jamais utilisee donc le champ ecrase la source
                if (formule is FormuleChamp formuleChamp && formuleChamp.Champ == champ.ChampSource)
                {
                    return EnumCalcul.Aucun;
                }
            }

            if (isAutoriserCalculTableur && formule.AreAllFormulesSupported())
            {
                // gestion de l'ordre de calcul pour le tableur
                // necesaire pour le moment en attente de l'evolution de la
                // gestion des info pour les graphiques
                bool isCalculeAvantChampAutreThanChampEnCours = true;
                // The spreadsheet is refused if the formula uses a field of the same owner that
                // sits after the current field in the destination order. For example, a field at
                // index 2 that uses a field at index 5 falls through to SQL or in-memory
                // calculation. Fields of other owners are not checked.
                if (champ.IsAutoriseCalculTableurSurChampEnAmont())
                {
                    int indexChampEnCours = champ.Owner.EnumererChampDest<Champ>().MyIndexOf(champ);
                    foreach (Champ champFormuleCourante in formule.EnumererFormulesChamp().Select(x => x.Champ))
                    {
                        if (champFormuleCourante.Owner == champ.Owner
                            && champ.Owner.EnumererChampDest<Champ>().MyIndexOf(champFormuleCourante) > indexChampEnCours)
                        {
                            isCalculeAvantChampAutreThanChampEnCours = false;
                        }
                    }
                }
                if (isCalculeAvantChampAutreThanChampEnCours)
                {
                    return EnumCalcul.Tableur;
                }
            }

            // SQL needs three conditions together: the caller allows it, the owner allows it for
            // this kind of run, and every part of the formula can be expressed in SQL.
            if (isAutoriseCalculSQL && gestionnaireChamp.IsAutoriserCalculSQL(execution) && formule.IsFormuleEntierementCompatibleSQL(execution,isTraductionFonctionSQLPossible))
            {
                // calcul du champ Utilise
                if (gestionnaireChamp.IsSourceMultiRequete)
                {
                    List<Champ> listeChampsRequete = new List<Champ>();
                    // calcul des formules
                    List<Champ> champsFormule = formule.EnumererFormulesChamp().Select(x => x.Champ).ToList();

                    foreach (Champ champFormule in champsFormule)
                    {
                        // The list is shared, so it collects the source fields used by all the
                        // formula's fields together.
                        champFormule.RemplirChampSourceUtilise(listeChampsRequete, false);
                    }

                    if (gestionnaireChamp.IsChampsRequetesDifferentes(listeChampsRequete))
                    {
                        return EnumCalcul.Interne;
                    }
                }

                // A formula made only of SQL aggregates skips this check and stays SQL.
                if (!formule.IsSqlAggregateOnly())
                {
                    // agregation géo interdite avec les autres opérations
                    List<Champ> listeChampsExecution = formule.EnumererFormulesChamp().Select(x => x.Champ).ToList();
                    bool isAgregationGeo = listeChampsExecution.Any(x => x.Agregation.IsAgregationGeo());
                    bool isPasAgregationGeo = listeChampsExecution.Any(x => !x.Agregation.IsAgregationGeo());

                    // Mixing geo and non-geo aggregations in one formula cannot run in SQL. A
                    // formula whose fields are all geo, or all non-geo, stays SQL.
                    if (isAgregationGeo && isPasAgregationGeo)
                    {
                        return EnumCalcul.Interne;
                    }
                }

                return EnumCalcul.SQL;
            }

            if (formule.IsFormuleEntierementCompatibleInterne())
            {
                return EnumCalcul.Interne;
            }

            // Inconnu means no engine can run the formula. Callers get this value back; it is not
            // turned into an error here.
            return EnumCalcul.Inconnu;
        }

        /// <summary>
        /// Génère les formules des filtres supplémentaires et les formules personnalisées d'une jointure
        /// </summary>
        /// <param name="jointure"></param>
        /// <param name="generateur"></param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="tableCorrespondanceOwner">Gestionnaire de correspondance de champs interne utilisé pour la résolution de formules</param>        
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="isTraductionFonctionSQLPossible">True si le type de connexion utilisée peut traduire des expressions TelbeZa en expression SQL</param>
        /// <param name="execution">le type d'execution lors de l'usage du résultat</param>
        internal static void ApplyJointureFormulas(Jointure jointure, ContainerGenerateurIdentifiantChamp generateur, IChampOwner gestionnaireChamp, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isAutoriseCalculSQL,bool isTraductionFonctionSQLPossible,EnumTypeExecution execution)
        {
            // The extra filters are generated like any filter group, and then all their modes are
            // forced to Aucun. Only the generated formulas are used from the join; the modes
            // chosen by the group are thrown away.
            RetourAvecErreur retour = GenererFormuleFiltreGroupe(jointure.FiltresSupp, generateur, gestionnaireChamp, tableCorrespondanceOwner, isAutoriseCalculSQL, isTraductionFonctionSQLPossible, execution);
            jointure.FiltresSupp.Enumerer().OfType<Filtre>().ForEach(x => x.Calcul = EnumCalcul.Aucun);

            if (!retour.IsOperationReussie)
            {
                // A failed extra filter becomes an exception with a generic message. The detailed
                // message from the filter result is not passed on.
                throw new InterneException(MyKernel.BI.Client.MyResources.ErreurNonEnregistreDansRetour);
            }

            if (jointure.IsFormule1Perso)
            {
                ModeleFichier gestionnaireChampModeleFichier = gestionnaireChamp as ModeleFichier;
                // Custom join formulas are interpreted without the correspondence table, unlike
                // the filters. Any compile error throws, with the formula text added to the
                // message.
                IRetourAvecErreur<FormuleBase> retourFormulePerso1 = Interpreteur.Interpreter(jointure.FormulePersonnalised1.TexteOrigine, jointure.FormulePersonnalised1.Langue, TypeExecutionHelper.IsAutorisePreviousRecord(execution), generateur, gestionnaireChamp, numberFormatInfo: gestionnaireChampModeleFichier?.GetNumberFormatInfo(), dateTimeFormatInfo: gestionnaireChampModeleFichier?.GetDateTimeFormatInfo());
                if (retourFormulePerso1.IsOperationReussie)
                {
                    jointure.FormuleBase1 = retourFormulePerso1.Retour;
                }
                else
                {
                    throw new InterneException(MyKernel.BI.Client.MyResources.ErreurCompilation + retourFormulePerso1.MessageErreur + Environment.NewLine + "Formule Perso 1 : " + jointure.FormulePersonnalised1.TexteOrigine);
                }
            }
            if (jointure.IsFormule2Perso)
            {
                ModeleFichier gestionnaireChampModeleFichier = gestionnaireChamp as ModeleFichier;
                IRetourAvecErreur<FormuleBase> retourFormulePerso2 = Interpreteur.Interpreter(jointure.FormulePersonnalised2.TexteOrigine, jointure.FormulePersonnalised2.Langue, TypeExecutionHelper.IsAutorisePreviousRecord(execution), generateur, gestionnaireChamp, numberFormatInfo: gestionnaireChampModeleFichier?.GetNumberFormatInfo(), dateTimeFormatInfo: gestionnaireChampModeleFichier?.GetDateTimeFormatInfo());
                if (retourFormulePerso2.IsOperationReussie)
                {
                    jointure.FormuleBase2 = retourFormulePerso2.Retour;
                }
                else
                {
                    throw new InterneException(MyKernel.BI.Client.MyResources.ErreurCompilation + retourFormulePerso2.MessageErreur + Environment.NewLine + "Formule Perso 2 : " + jointure.FormulePersonnalised2.TexteOrigine);
                }
            }
        }
    

        /// <summary>
        /// Génère les formules TelbeZa pour les champs destinations et les filtres
        /// </summary>
        /// <param name="modele"></param>
        public static IRetourAvecErreur GenererFormuleChampsDestinationEtFiltre(Modele modele)
        {
            return GenererFormuleChampsEtFiltre(modele, modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>(), EnumTypeExecution.ETL);
        }

        /// <summary>
        /// Génère les formules TelbeZa pour les champs destinations et les filtres
        /// </summary>
        /// <param name="modele"></param>
        /// <param name="champs"></param>
        /// <param name="execution">le type d'execution lors de l'usage du résultat</param>
        public static IRetourAvecErreur GenererFormuleChampsEtFiltre(Modele modele, IEnumerable<Champ> champs,EnumTypeExecution execution)
        {
            Projet projet = modele.GetProjet();

            FiltreGroupe filtre = new FiltreGroupe(MyKernel.BI.Client.MyResources.SourceMultireport, null);
            // Builds the WHERE filters of the model into a new group. The HAVING group is used as
            // the model holds it.
            modele.RemplirFiltreWherePourSelect(filtre, null, null, true, false);

            FiltreGroupe filtreHaving = modele.FiltreHaving;

            ContainerGenerateurIdentifiantChamp generateur = new ContainerGenerateurIdentifiantChamp(modele);

            ConnexionBaseDeDonnee connexion = modele.GetConnexionBaseDeDonneeModele(execution);
            // Without a connection, functions are never translated to SQL.
            bool isTraductionFonctionSQLPossible = connexion != null && connexion.IsTraductionFonctionSQL;
            // Fields are processed in the order given. The first error stops everything, and the
            // filters are then not generated.
            foreach (Champ champCourant in champs)
            {
                IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourGenerationEtChampUtilises = GenererFormulesChampsCalculed(champCourant, false, true, modele, false, projet, isTraductionFonctionSQLPossible,execution);

                if (!retourGenerationEtChampUtilises.IsOperationReussie)
                {
                    return retourGenerationEtChampUtilises;
                }
            }

            // Filters are always generated as ETL runs with SQL allowed, whatever execution type
            // was passed for the fields.
            RetourAvecErreur retourGenerationFormuleFiltre = GenererFormuleFiltreGroupe(filtre, generateur, modele, projet, true, isTraductionFonctionSQLPossible, EnumTypeExecution.ETL);

            if (!retourGenerationFormuleFiltre.IsOperationReussie)
            {
                return retourGenerationFormuleFiltre;
            }

            // HAVING filters are handled after WHERE filters, and only when the WHERE filters
            // succeeded.
            return GenererFormuleFiltreGroupe(filtreHaving, generateur, modele, projet, true, isTraductionFonctionSQLPossible, EnumTypeExecution.ETL);
        }

        /// <summary>
        /// Génère la formule telbeza pour un champ calculé
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="isAutoriserCalculTableur"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="isMultiReport"></param>
        /// <param name="tableCorrespondanceOwner"></param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        /// <param name="execution"></param>
        /// <returns></returns>
        public static IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> GenererFormule(Champ champ, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, bool isMultiReport, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution)
        {
            // Convenience overload: the owner of the field is the manager, and recursion is on.
            return GenererFormule(champ, isAutoriserCalculTableur, isAutoriseCalculSQL, champ.Owner, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution, true);
        }

        /// <summary>
        /// Génère la formule telbeza pour un champ calculé
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="isAutoriserCalculTableur"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="gestionnaireChamp">Champ Owner</param>
        /// <param name="isMultiReport"></param>
        /// <param name="tableCorrespondanceOwner"></param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        /// <param name="execution"></param>
        /// <param name="isBesoinCalculeRecursif">Indique si les champs utilisés par la formule doivent aussi être générés</param>
        /// <returns></returns>
        private static IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> GenererFormule(Champ champ, bool isAutoriserCalculTableur, bool isAutoriseCalculSQL, IChampOwner gestionnaireChamp, bool isMultiReport, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionFonctionSQLPossible, EnumTypeExecution execution, bool isBesoinCalculeRecursif)
        {
            ModeleFichier gestionnaireChampModeleFichier = gestionnaireChamp as ModeleFichier;
            IRetourAvecErreur<FormuleBase> retour =
                Interpreteur.Interpreter(
                    champ.TexteFormule,
                    TypeExecutionHelper.IsAutorisePreviousRecord(execution),
                    new ContainerGenerateurIdentifiantChamp(champ.Owner),
                    gestionnaireChamp,
                   tableCorrespondanceOwner,
                    gestionnaireChampModeleFichier?.GetNumberFormatInfo(),
                    gestionnaireChampModeleFichier?.GetDateTimeFormatInfo());
            if (retour.IsOperationReussie)
            {
                if (isBesoinCalculeRecursif)
                {
                    // Used fields are generated before this field's mode is chosen, because the
                    // decision reads their formulas.
                    List<Champ> champsUtilises = new List<Champ>();
                    RetourAvecErreur retourChampsUtilises = champ.RemplirChampUtilise(champsUtilises, champ.Owner, true);
                    if (!retourChampsUtilises.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.ToRetour<IFormuleExecutionBI<IFormuleBI>>(retourChampsUtilises);
                    }

                    foreach (Champ champUtilise in champsUtilises)
                    {
                        IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourChampUtilise = GenererFormulesChampsCalculed(champUtilise, isAutoriserCalculTableur, isAutoriseCalculSQL, gestionnaireChamp, isMultiReport, tableCorrespondanceOwner, isTraductionFonctionSQLPossible, execution);
                        if (!retourChampUtilise.IsOperationReussie)
                        {
                            return retourChampUtilise;
                        }

                        // Without SQL, a used field whose formula can only be a SQL aggregate
                        // cannot be computed anywhere, so it is marked Inconnu after its own
                        // generation.
                        if (!isAutoriseCalculSQL && champUtilise.FormuleTelbeZa != null && champUtilise.FormuleTelbeZa.IsSqlAggregateOnly())
                        {
                            champUtilise.Calcul = EnumCalcul.Inconnu;
                        }
                    }
                }

                // The mode is decided against the field's own owner, even when another manager was
                // passed in.
                ChampFormuleExecutionBI<Champ> champFormuleExecutionBI = new ChampFormuleExecutionBI<Champ>(
                    champ,
                    retour.Retour,
                    champ.Agregation,
                    DetermineTypeCalcul(champ, retour.Retour, isAutoriserCalculTableur, isAutoriseCalculSQL, champ.Owner, isTraductionFonctionSQLPossible, execution));

                // The field stores the chosen formula and mode, so a later call on the same field
                // sees the result instead of starting again.
                champ.FormuleTelbeZa = champFormuleExecutionBI.FormuleTelbeZa;
                champ.Calcul = champFormuleExecutionBI.Calcul;

                return RetourAvecErreurHelper.Create<IFormuleExecutionBI<IFormuleBI>>(champFormuleExecutionBI);
            }

            string messageErreur = string.Format(MyTranslation.FW.Traduction.rs_LeChamp0AUneErreurDeFormule, champ.Nom);
            string detailErreur = retour.MessageErreur + (string.IsNullOrEmpty(retour.DetailErreur) ? string.Empty : Environment.NewLine + retour.DetailErreur);
            ConsoleHelper.WriteLine(messageErreur);
            ConsoleHelper.WriteLine(detailErreur);
            // On failure, the field keeps its previous formula and mode. The error is also written
            // to the console.
            return RetourAvecErreurHelper.CreateAvecErreur<IFormuleExecutionBI<IFormuleBI>>(null, messageErreur, detailErreur);
        }

        /// <summary>
        /// Détermine le type de calcul des filtres d'un groupe
        /// </summary>
        /// <param name="filtre"></param>
        /// <param name="execution"></param>
        /// <param name="isAutoriseCalculSQL"></param>
        /// <param name="isTraductionFonctionSQLPossible"></param>
        private static void DetermineTypeCalcul(FiltreGroupe filtre, EnumTypeExecution execution, bool isAutoriseCalculSQL, bool isTraductionFonctionSQLPossible)
        {
            // Under And, every child can be decided on its own. Nested groups recurse, and filters
            // are decided only when still marked Aucun.
            if (filtre.Operateur == EnumOperateurLogique.And)
            {
                foreach (FiltreBase filtreBase in filtre.Liste)
                {
                    FiltreGroupe filtreGroupe = filtreBase as FiltreGroupe;
                    if (filtreGroupe != null)
                    {
                        DetermineTypeCalcul(filtreGroupe, execution, isAutoriseCalculSQL, isTraductionFonctionSQLPossible);
                    }

                    if (filtreBase is Filtre filtreSQL && filtreSQL.Calcul == EnumCalcul.Aucun)
                    {
                        DetermineTypeCalcul(filtreSQL, execution, isAutoriseCalculSQL, isTraductionFonctionSQLPossible);
                    }
                }
            }
            else
            {
                // Under Or, or any other operator, the group is checked as a whole. Every child
                // filter then shares one mode, SQL or in memory, apart from those executed at
                // memory load.
                EnumCalcul typeCalculSiCompatible = isAutoriseCalculSQL && filtre.GetCompatibilite(execution, filtre.Operateur == EnumOperateurLogique.Or, isTraductionFonctionSQLPossible).IsIn(EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa, EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL) ? EnumCalcul.SQL : EnumCalcul.Interne;

                foreach (Filtre filtreEnfant in filtre.Enumerer().OfType<Filtre>())
                {
                    // Filters always executed at memory load get Aucun here even inside an Or
                    // group, so they are left out of the shared mode.
                    filtreEnfant.Calcul = IsFiltreExecutableToujoursAuChargementMemoire(filtreEnfant, execution) ? EnumCalcul.Aucun : typeCalculSiCompatible;
                }
            }
        }

        private static void DetermineTypeCalcul(Filtre filtre, EnumTypeExecution execution, bool isAutoriseCalculSQL, bool isTraductionFonctionSQLPossible)
        {
            // These filters are applied when the loaded model is read, so they must never also be
            // computed in SQL or in memory.
            if (IsFiltreExecutableToujoursAuChargementMemoire(filtre, execution))
            {
                filtre.Calcul = EnumCalcul.Aucun;
                return;
            }

            if (isAutoriseCalculSQL && filtre.GetCompatibilite(execution, false, isTraductionFonctionSQLPossible).IsIn(EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa, EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL))
            {
                filtre.Calcul = EnumCalcul.SQL;
                return;
            }

            filtre.Calcul = EnumCalcul.Interne;
        }

        /// <summary>
        /// Un filtre est executer à tout le temps au chargement en mémoire quand :
        /// Pas un filtre utilisateur
        /// Execution de type rapport
        /// Le modèle représente un designer
        /// </summary>
        /// <param name="filtre"></param>
        /// <param name="execution"></param>
        /// <returns></returns>
        private static bool IsFiltreExecutableToujoursAuChargementMemoire(Filtre filtre, EnumTypeExecution execution)
        {
            // A filter without an owner is never treated this way.
            return !filtre.IsFiltreUtilisateur
                && execution == EnumTypeExecution.Report
                && filtre.Owner != null
                && filtre.Owner.IsModeleCharged();
        }
    }
}
