/*
 * Builds every SQL query that a report would send to its database and shows them all in one
 * window, without running them. The main query or queries come first. For a multi-request model
 * they come from the request selector and multi-request preparer; otherwise a single query is
 * built from the model. Then, for each total and subtotal level derived from a clone of the
 * report, an aggregated query is generated and labelled by depth and aggregation, and any query
 * whose SQL text is already listed is skipped. Formula values gathered once in a shared
 * RecuperateurValeurs are reused for every total report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.RUI.Commun;
using MyBuilder.RUI.Vue.UserControls;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Event;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Categorie;
using MyKernel.BI.BI.Categorie.Validation;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Categorie;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.Fenetres;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>
    {
        /// <summary>
        /// Most failures along the way show a message and return before the window opens; the two
        /// full formula-generation steps only show their error and let generation go on.
        /// </summary>
        private void ShowReportRequests()
        {
            try
            {
                #region Vérification

                // Only sources of type SourceReportProjetBase can produce queries; any other
                // source returns at once with no message.
                if (!(ObjetBinded.Source is SourceReportProjetBase sourceReport))
                {
                    return;
                }

                var modele = (Modele)ObjetBinded.Modele;

                // This execution connection is handed to every SQL generator below, and each of
                // them targets its first database.
                var connexionPourExecution = modele.GetConnexionBaseDeDonneeModele(EnumTypeExecution.PourExecution);

                #region Charge la liste des base de donnée

                // The connection must be filled through the source's persistence before any SQL is
                // built, since the generators read its database list.
                IRetourAvecErreur retourAvecErreur =
                        sourceReport.GetPersistance().GetPersistance().
                            ChargerConnexion(connexionPourExecution, false, false);

                if (!retourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreur);
                    return;
                }

                #region Si KO

                // A successful load can still leave the connection type undefined; the user is
                // then told to check the saved settings and nothing is generated.
                if (!connexionPourExecution.IsConnexionTypeDefini)
                {
                    Prompt.ShowInformation(Traduction.rs_ConnexionNonDefiniVerifierEnregistrement71);
                    return;
                }

                #endregion

                #endregion

                #endregion

                // Collects (title, SQL) pairs in display order: main queries first, then total and
                // subtotal queries.
                List<VoirRequeteVM> voirRequeteVMs = new();

                // The spreadsheet session stays open for the whole generation; its Retour supplies
                // the active cell to formula generation, and the using block closes it before the
                // window opens.
                using (var retour = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, default(MyTableur.FW.FW.MyEnum.EnumFiger), true, false))
                {
                    if (!retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                        return;
                    }

                    #region Filtre

                    var gestionUtilisateur = ObjetBinded.Source.GetGestionUtilisateurs();
                    var utilisateurLogged = ObjetBinded.Source.GetUtilisateurLogged();

                    var champs = ObjetBinded.GetChampsReport(true, true, true);

                    // Example: Listing or ListingTcd follow the listing's IsDistinct flag,
                    // ListeDeroulante or Invite give true, and any other type, such as
                    // TableauCroise, gives false.
                    var afficheLigneVide = SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd)
                            ? ObjetBinded.ProprieteListing.IsDistinct
                            : SelectedTypeReportVM.IsIn(EnumTypeReportVM.ListeDeroulante, EnumTypeReportVM
                                .Invite);

                    // The WHERE filter is filled with the user management and the logged user; the
                    // HAVING filter is filled without them.
                    FiltreGroupe filtreWhere = new FiltreGroupe();
                    ObjetBinded.RemplirFiltreWherePourExecution(filtreWhere, true, gestionUtilisateur, utilisateurLogged);

                    FiltreGroupe filtreHaving = new FiltreGroupe();
                    ObjetBinded.RemplirFiltreHavingPourExecution(filtreHaving, true);

                    // Filled by the two full formula steps below, then reused without refilling
                    // for the clone and for every total report.
                    RecuperateurValeurs recuperateurValeurs = new RecuperateurValeurs();
                    var retour2 =
                            GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(
                                    recuperateurValeurs, true,
                                    ObjetBinded);

                    // The error is shown but generation continues with whatever formulas were
                    // produced.
                    if (!retour2.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour2);
                    }

                    var retour3 = GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(
                        ObjetBinded, recuperateurValeurs,
                        gestionUtilisateur,
                        utilisateurLogged,
                        filtreWhere, filtreHaving, true,
                        retour.Retour,
                        retour.Retour.GetCelluleActiveAvanced(), false);

                    if (!retour3.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour3);
                    }

                    // These execution fields are the objects whose IsDistinct flags the
                    // multi-request path toggles.
                    var champsDispo = champs.Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList();

                    #endregion

                    #region Fonctionnement AgrégationGeneral

                    if (modele.IsSourceMultiRequete)
                    {
                        // Distinct flags are cleared for the multi-request preparation and set
                        // back only after that preparation succeeds.
                        var champDispoDistinct = champsDispo.Where(x => x.IsDistinct).ToList();
                        champDispoDistinct. ForEach(x => x.IsDistinct = false);

                        #region Source Multi-Requete

                        // Picks the model requests needed for these fields, virtual links and
                        // WHERE filter; each prepared request then becomes one entry titled with
                        // its own name.
                        var selectRequetes = SelecteurRequete.SelectionnerRequetes(modele.Requetes,
                            modele.LiensVirtuels, champsDispo, filtreWhere);

                        var retourPrepMulti = PreparateurMultiRequete.PreparationDesRequetes(selectRequetes, modele,
                            champsDispo, filtreWhere, filtreHaving, afficheLigneVide, connexionPourExecution,
                            connexionPourExecution.BaseDeDonnees.First(), false, EnumTypeExecution.PourExecution);

                        if (!retourPrepMulti.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourPrepMulti);
                            return;
                        }

                        voirRequeteVMs.AddRange(retourPrepMulti.Retour.Select(x => new VoirRequeteVM(x.NomRequete, x.RequeteSQL)));
                        champDispoDistinct.ForEach(x => x.IsDistinct = true);

                        #endregion
                    }
                    else
                    {
                        #region Source Sql

                        // A single-source model yields exactly one query, listed under the
                        // translated SQL request title.
                        PreparationMoteurSQL preparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(
                            modele,
                            modele, champsDispo,
                            filtreWhere, filtreHaving, false, EnumTypeExecution.PourExecution, false);

                        var valeur2 = GenerateurListeEnregistrementKernel.GenererRequeteSQL(connexionPourExecution,
                            connexionPourExecution.BaseDeDonnees.First(), preparation, filtreWhere, filtreHaving,
                            afficheLigneVide, false, true, EnumTypeExecution.PourExecution);

                        if (!valeur2.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(valeur2);
                            return;
                        }

                        voirRequeteVMs.Add(new VoirRequeteVM(Traduction.rs_RequeteSQL, valeur2.Retour));

                        #endregion
                    }

                    #endregion

                    #region Fonctionnement Agrégation

                    // Total reports are derived from this clone, with formulas built against the
                    // clone's own filters, so the bound report is not the one handed to the total
                    // engine.
                    var reportClone = ObjetBinded.Cloner();
                    GenerateurFormuleReportHelper.GenererToutesLesFormules_SansRemplirRecuperateur(reportClone,
                        recuperateurValeurs,
                        gestionUtilisateur,
                        utilisateurLogged, reportClone.FiltreWhere, reportClone.FiltreHaving, !IsPage, false, false, false);

                    // Each tuple pairs a container, which holds the row and column depths and the
                    // requested total, with a report configured for that total level.
                    foreach (var reportTuple in MoteurCalculTotal.GetReportsTotauxSsTotaux(reportClone))
                    {
                        var container = reportTuple.Item1;
                        ReportExecutableBase report = (ReportExecutableBase)reportTuple.Item2;

                        #region Report

                        // Filters are rebuilt per total report because each level carries its own
                        // configuration.
                        FiltreGroupe filtreWhereSousTotal =
                            new FiltreGroupe();
                        report.RemplirFiltreWherePourExecution(filtreWhereSousTotal, true, gestionUtilisateur,
                            utilisateurLogged);

                        FiltreGroupe filtreHavingSousTotal =
                            new FiltreGroupe();
                        report.RemplirFiltreHavingPourExecution(filtreHavingSousTotal, true);

                        GenerateurFormuleReportHelper.GenererToutesLesFormules_SansRemplirRecuperateur(report,
                            recuperateurValeurs,
                            gestionUtilisateur,
                            utilisateurLogged, filtreWhereSousTotal, filtreHavingSousTotal, !IsPage, false, false, false);

                        #endregion

                        #region Source Multi-Requete

                        if (modele.IsSourceMultiRequete)
                        {
                            // Multi-request totals may yield several queries per level, each
                            // titled "(request name)" followed by the level label, for example
                            // "(R1)" plus the total label.
                            var retourSm = PreparerRequetes(report, container.TotalDemanded, modele, filtreWhereSousTotal,
                                filtreHavingSousTotal, connexionPourExecution, afficheLigneVide);

                            if (!retourSm.IsOperationReussie)
                            {
                                Prompt.ShowRetourAvecErreur(retourSm);
                                return;
                            }

                            foreach (var preparationRequete in retourSm.Retour)
                            {
                                // Exact SQL text comparison: a level whose query equals one
                                // already listed, such as the main query, is not shown twice.
                                if (voirRequeteVMs.Select(x => x.Requete).Contains(preparationRequete.RequeteSQL))
                                {
                                    continue;
                                }

                                string nomRequeteAgreg = "(" + preparationRequete.NomRequete + ")";
                                nomRequeteAgreg += SelectedTypeReportVM == EnumTypeReportVM.TableauCroise
                                    ? BuildTotalLabel(report, container)
                                    : BuildListingTotalLabel(report, container);

                                voirRequeteVMs.Add(new VoirRequeteVM(nomRequeteAgreg, preparationRequete.RequeteSQL));
                            }

                            // Skips the single-source path for this level.
                            continue;
                        }

                        #endregion

                        // The single-source path changes the report's active indicators to the
                        // requested aggregation before building the query.
                        var valeurAgreg = GenerateIndicatorSql(report, container.TotalDemanded, modele,
                            filtreWhereSousTotal,
                            filtreHavingSousTotal, connexionPourExecution, afficheLigneVide);

                        if (!valeurAgreg.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(valeurAgreg);
                            return;
                        }

                        var retourString = valeurAgreg.Retour;

                        // Same exact-text duplicate check as the multi-request path.
                        if (!voirRequeteVMs.Select(x => x.Requete).Contains(retourString))
                        {
                            voirRequeteVMs.Add(new VoirRequeteVM(
                                SelectedTypeReportVM == EnumTypeReportVM.TableauCroise
                                    ? BuildTotalLabel(report, container)
                                    : BuildListingTotalLabel(report, container), retourString));
                        }
                    }

                    #endregion
                }

                #region Ouverture fenêtre

                // Opened only after the spreadsheet session is closed and every query has been
                // generated.
                FormVoirRequeteSQL form = new FormVoirRequeteSQL(voirRequeteVMs);
                WindowManager.ShowWindow(form, form, true);

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged and then shown; no window opens with a partial list.
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
        }

        /// <summary>
        /// The title is the total label at row depth 0 and the subtotal label at any other depth,
        /// then the last active non-leaf listing field's name if there is one, then the aggregation
        /// label. Example: depth 0, field "Region" gives total label + " : Region : " + aggregation
        /// label.
        /// </summary>
        private static string BuildListingTotalLabel(ReportExecutableBase report, AgregationTotalContainer container)
        {
            string title;

            // Active fields that are not tree ends; when none exist, the name part is left out.
            var lastListing = report.ChampListings
                .Where(x => x.IsActif)
                .LastOrDefault(x => !x.IsExtremiteArbre);

            if (container.ProfondeurLigne == 0)
            {
                title = Traduction.rs_Total;
                if (lastListing != null)
                {
                    title += " : " + lastListing.Nom;
                }
            }
            else
            {
                title = Traduction.rs_SousTotal;
                if (lastListing != null)
                {
                    title += " : " + lastListing.Nom;
                }
            }

            return title + " : " + EnumAgregationHelper.GetLibelle(container.TotalDemanded.AgregationGenerale);
        }

        /// <summary>
        /// Chooses the title by comparing row and column depths. Both 0 gives the crossed total;
        /// row 0 gives a row total named after the last non-leaf column field; column 0 gives a
        /// column total named after the last non-leaf row field; a deeper column gives a row
        /// subtotal; a deeper row gives a column subtotal; equal non-zero depths give a plain
        /// subtotal. The aggregation label is always appended.
        /// </summary>
        private static string BuildTotalLabel(ReportExecutableBase report,
            AgregationTotalContainer container)
        {
            int profondeurLigne = container.ProfondeurLigne;

            // Active total lists; they are read only by the conditions in the depth-0 branches.
            var totalColonnes = report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux
                .Where(x => x.IsActif).ToList();
            var totalLignes = report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux
                .Where(x => x.IsActif).ToList();

            ChampReport lastNonExtremiteColonne = report.ChampColonnes
                .LastOrDefault(x => x.IsActif == true && x.IsExtremiteArbre == false);

            // Stays empty when there is no active non-leaf column field, so Any() is false in the
            // condition below.
            List<Total> totalDeColonnes = new List<Total>();
            if (lastNonExtremiteColonne != null)
            {
                totalDeColonnes = lastNonExtremiteColonne.SousTotal.Totaux;
            }

            ChampReport lastNonExtremiteLigne = report.ChampLignes
                .LastOrDefault(x => x.IsActif == true && x.IsExtremiteArbre == false);

            List<Total> totalLigneDeColonnes = new List<Total>();

            if (lastNonExtremiteLigne != null)
            {
                totalLigneDeColonnes = lastNonExtremiteLigne.SousTotal.Totaux;
            }

            string title;

            // Checked first, so the branches below see at least one non-zero depth.
            if (container.ProfondeurLigne == 0 && container.ProfondeurColonne == 0)
            {
                title = Traduction.rs_TotalCroise;
            }
            else if (container.ProfondeurLigne == 0)
            {
                if (totalLignes.Any() is true && totalDeColonnes.Any() is false ||
                    report.ChampColonnes.HasActif() is false)
                {
                    title = Traduction.rs_TotalLigne;
                    if (lastNonExtremiteColonne != null)
                    {
                        title += " : " + lastNonExtremiteColonne.Nom;
                    }
                }
                else
                {
                    title = Traduction.rs_TotalLigne;
                    if (lastNonExtremiteColonne != null)
                    {
                        title += " : " + lastNonExtremiteColonne.Nom;
                    }
                }
            }
            else if (container.ProfondeurColonne == 0)
            {
                if (totalColonnes.Any() is true && totalLigneDeColonnes.Any() is false ||
                    report.ChampLignes.HasActif() is false)
                {
                    title = Traduction.rs_TotalColonne;
                    if (lastNonExtremiteLigne != null)
                    {
                        title += " : " + lastNonExtremiteLigne.Nom;
                    }
                }
                else
                {
                    title = Traduction.rs_TotalColonne;
                    if (lastNonExtremiteLigne != null)
                    {
                        title += " : " + lastNonExtremiteLigne.Nom;
                    }
                }
            }
            else if (container.ProfondeurColonne > profondeurLigne)
            {
                title = Traduction.rs_SousTotalLigne;
                if (lastNonExtremiteColonne != null)
                {
                    title += " : " + lastNonExtremiteColonne.Nom;
                }
            }
            else if (container.ProfondeurColonne < profondeurLigne)
            {
                title = Traduction.rs_SousTotalColonne;
                if (lastNonExtremiteLigne != null)
                {
                    title += " : " + lastNonExtremiteLigne.Nom;
                }
            }
            else if (profondeurLigne == container.ProfondeurColonne)
            {
                title = Traduction.rs_SousTotal;
            }

            else
            {
                title = Traduction.rs_Total;
            }

            return title + " : " + EnumAgregationHelper.GetLibelle(container.TotalDemanded.AgregationGenerale);
        }

        /// <summary>
        /// Builds one aggregated query for a total level and returns the generator's result
        /// unchanged, with the SQL text in Retour on success. The aggregation is written onto the
        /// indicators of the report passed in.
        /// </summary>
        private RetourAvecErreur<string> GenerateIndicatorSql(ReportExecutableBase report,
            IReadOnlyTotal total, Modele modele, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving,
            ConnexionBaseDeDonnee connexionPourExecution, bool afficheLigneVide)
        {
            // Must run before the field list is built so that the converted execution fields carry
            // the total's aggregation.
            AppliquerAgregation(report.ChampIndicateurs.GetActifs(), total.AgregationGenerale);

            var champsAgreges = report.GetChampsReport(true, true, true).Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList();

            // EnumTypeExecution.Total here, where the main query uses PourExecution, marks this
            // preparation and query as a total.
            var preparation =
                PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(report,
                    modele, champsAgreges, filtreWhere, filtreHaving, false, EnumTypeExecution.Total, false);

            var valeur = GenerateurListeEnregistrementKernel.GenererRequeteSQL(connexionPourExecution,
                connexionPourExecution.BaseDeDonnees.First(), preparation, filtreWhere,
                filtreHaving, afficheLigneVide, false, true, EnumTypeExecution.Total);

            return valeur;
        }
    }
}
