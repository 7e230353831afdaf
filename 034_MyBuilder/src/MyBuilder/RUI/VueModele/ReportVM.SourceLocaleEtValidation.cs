/*
 * Handles part of the report editor's view model: per-series chart overrides, emptying the report,
 * switching or refreshing the local data source, and report validation. The series commands open
 * the report options window on the chart tab with the right override row prepared, then re-check
 * rules. Changing the source clones the current model into ModeleSource first, then lets
 * RafraichirDepuisSource re-bind every field formula and filter from the old identifiers to the
 * new model by name. IsValide turns the error list built by CollecterErreurs into one result, and
 * CollecterErreurs recurses into the sub-reports of a multi-report.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.Engine.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyBuilder.RUI.VueModele.ReportBase;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.VueModele.UndoRedo;
using MyBuilder.RUI.VueModele.UndoRedo.HistoriqueNom;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.FW;
using GalroVik.FW.MyEnum;
using GalroVik.FW.MyEnum.DocumentBureau;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Decorateur;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Decorateur;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Param.BI.Classe;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.ResultatRecherche.ObjetCaseACocher;
using MyKernel.RUI.VueModele.ResultatRecherche.TypeGridBack;
using MyKernel.RUI.VueModele.ChampFormule;
using MyKernel.RUI.Vue.Helper;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.Helper;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using GalroVik.RUI.VueModele;
using MyBuilder.RUI.VueModele.Chart3D.TickParam2D;
using MyTableur.FW.FW.MyEnum.Chart3D;
using MyBuilder.RUI.VueModele.SelectFireView;
using MyBuilder.RUI.VueModele.MutliReport;
using MyKernel.RUI.VueModele.TableauDeBord.FondParam;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, ISelectionAnnulable
    {
        #region EditerTypeGraphiqueSerie

        /// <summary>
        /// Opens the report options on the chart tab with the override for series c ready and its
        /// chart-type combo box open, so the user can change only that series' chart type. The
        /// override is looked up by the bracketed field name. If none exists, one is created and
        /// added to the collection, so a new row appears even if the user then changes nothing.
        /// After ShowWindow returns, the folder, general and zone-name rules are re-checked,
        /// because the edited properties can affect them.
        /// </summary>
        private void EditerTypeGraphiqueSerie(ChampReportVM c)
        {
            WindowHelper.SetCursorWait();

            ReportPropertiesVM dc = new ReportPropertiesVM(this, UndoRedoManager);
            dc.OngletSelected = EnumOnglet.Graphique;
            dc.ProprieteGraphique.IsAfficheSurcharge = true;
            // Overrides are keyed by the field name with brackets added, so the lookup and any new
            // override must both use this form.
            string nom = StringHelper.AjouterCrochet(c.Nom);
            SurchargeSerieVM surcharge = dc.ProprieteGraphique.SurchargeSeries.FirstOrDefault(s => s.Nom == nom);
            if (surcharge == null)
            {
                surcharge = new SurchargeSerieVM(new SurchargeSerie() { Nom = nom }, dc.ProprieteGraphique);
                dc.ProprieteGraphique.SurchargeSeries.Add(surcharge);
            }

            surcharge.IsComboBoxTypeGraphiqueOpened = true;
            WindowManager.ShowWindow(new App.Views.ReportOptionsWindow(dc), dc, true, true);
            GetReportDossierRules().Verifier();
            RegleVM.Verifier();
            RegleNomZone.Verifier();
        }

        #endregion

        #region ModifierCouleurSerieCommand

        /// <summary>
        /// Created lazily on first access and then kept in the backing field. Later reads return
        /// the same command instance.
        /// </summary>
        public ICommand ModifierCouleurSerieCommand
        {
            get
            {
                return commandeAjouterJauge ??
                    (commandeAjouterJauge = new DelegateCommand<ChampReportVM>(ModifierCouleurSerie, CanModifierCouleurSerie, false));
            }
        }

        /// <summary>
        /// Disabled when no field is given or no model complement is selected.
        /// </summary>
        private bool CanModifierCouleurSerie(ChampReportVM c)
        {
            return c != null && SelectedComplementModeleVM != null;
        }

        /// <summary>
        /// Same flow as EditerTypeGraphiqueSerie, but it opens the colour picker of the series
        /// override instead of the chart-type combo box. Afterwards only RegleVM is re-checked.
        /// </summary>
        private void ModifierCouleurSerie(ChampReportVM c)
        {
            WindowHelper.SetCursorWait();

            ReportPropertiesVM dc = new ReportPropertiesVM(this, UndoRedoManager);
            dc.OngletSelected = EnumOnglet.Graphique;
            dc.ProprieteGraphique.IsAfficheSurcharge = true;
            string nom = StringHelper.AjouterCrochet(c.Nom);
            SurchargeSerieVM surcharge = dc.ProprieteGraphique.SurchargeSeries.FirstOrDefault(s => s.Nom == nom);
            if (surcharge == null)
            {
                surcharge = new SurchargeSerieVM(new SurchargeSerie() { Nom = nom }, dc.ProprieteGraphique);
                dc.ProprieteGraphique.SurchargeSeries.Add(surcharge);
            }

            // If the series still uses an automatic colour, it is switched to an explicit one
            // first. The picker then opens on a concrete starting colour (DeepPink), and the
            // override holds a colour the user can change.
            if (surcharge.IsCouleurAutomatique)
            {
                surcharge.IsCouleurAutomatique = false;
                surcharge.Couleur = Colors.DeepPink;
            }

            surcharge.IsSelectionCouleurSerieOpened = true;
            WindowManager.ShowWindow(new App.Views.ReportOptionsWindow(dc), dc, true, true);
            RegleVM.Verifier();
        }

        #endregion

        #region ViderReportCommand

        public ICommand ViderReportCommand
        {
            get
            {
                return commandeAjouterGraphique ??
                    (commandeAjouterGraphique = new DelegateCommand(ViderReport));
            }
        }

        /// <summary>
        /// Asks for confirmation and does nothing unless the answer is Yes. The clearing runs as a
        /// ClearReportUndoRedo entry added to the undo/redo manager, so it can be undone like any
        /// other edit.
        /// </summary>
        private void ViderReport()
        {
            if (Prompt.ShowQuestion(Traduction.rs_SupprimerTousChampsReportVVContinuer, null) == EnumDialogResult.Yes)
            {
                ClearReportUndoRedo undoRedo = new ClearReportUndoRedo(this, false);
                UndoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        #endregion

        #region EditerSourceLocaleCommand

        public ICommand EditerSourceLocaleCommand
        {
            get
            {
                return commandeAjouterCellule ??
                    (commandeAjouterCellule = new DelegateCommand(EditerSourceLocale));
            }
        }

        /// <summary>
        /// Takes a clone of the current model before the source selection step.
        /// RafraichirDepuisSource later uses that clone as the old model to turn stored identifiers
        /// back into names. If it were taken after the source changes, the old identifiers could no
        /// longer be resolved. The refresh runs only when IsSourceSelectable returns true.
        /// </summary>
        private void EditerSourceLocale()
        {
            ModeleSource = Cloneur.Cloner<IModeleSource>(ObjetBinded.Modele);
            if (BuilderDC.ManagerConfigurationVM.IsSourceSelectable(SelectedSourceBaseUndoRedo.ObjetBinded, true))
            {
                RafraichirDepuisSource();
            }
        }

        #endregion

        #region ActualiserSourceLocaleCommand

        /// <summary>
        /// Asynchronous command created lazily. Its availability comes from
        /// CanActualiserSourceLocale.
        /// </summary>
        public IAsyncCommand ActualiserSourceLocaleCommand
        {
            get
            {
                return actualiserSourceLocaleCommand ??
                    (actualiserSourceLocaleCommand = new DelegateCommandAsync(ActualiserSourceLocaleAsync, CanActualiserSourceLocale, null, false, true));
            }
        }

        /// <summary>
        /// True only when the selected source exists and is a SourceLocale. If nothing is selected,
        /// the null-conditional yields null and the type test gives false.
        /// </summary>
        private bool CanActualiserSourceLocale()
        {
            return SelectedSourceBaseUndoRedo?.ObjetBinded is SourceLocale;
        }

        #endregion

        #region RafraichirDepuisSource

        /// <summary>
        /// Re-binds the report to the current model after the source changed. It clears the
        /// selection, selects the VM of the new source, and drops favourites that no longer apply.
        /// Then it rewrites every used field and every Where/Having filter, syncs the filter view
        /// models, and re-verifies each rule set at the end so the displayed errors match the new
        /// bindings.
        /// </summary>
        private void RafraichirDepuisSource()
        {
            DeselectionnerTout(true);
            SelectionnerSource(BuilderDC.ManagerConfigurationVM.GetSourceVM(ObjetBinded.Source.GetSource()));
            SelectedComplementModeleVM.RetirerFavorisObsoletes();

            // Two identifier generators are used: one over the current model and one over the
            // ModeleSource clone taken before the change. Together they map an old identifier to a
            // name and that name to a new identifier.
            ContainerGenerateurIdentifiantChamp generateur = new ContainerGenerateurIdentifiantChamp((IChampOwner)ObjetBinded.Modele);
            ContainerGenerateurIdentifiantChamp generateurInitial = new ContainerGenerateurIdentifiantChamp((IChampOwner)ModeleSource);
            foreach (ChampReportVM champVM in GetChampsUtilised())
            {
                ChampReport champ = champVM.ObjetBinded;
                // Round-trip translation. The formula is first read with the old model (identifier
                // to name), then re-encoded with the current model (name to identifier). For
                // example, a reference stored as old field identifier A whose field is named
                // Amount becomes "Amount", then the identifier that Amount has in the new model.
                // The original language of the formula is kept in both steps.
                string formule = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                    new TexteFormule(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(champ.TexteFormule, generateurInitial, EnumSensTraductionChamp.IdentifiantVersNom, ObjetBinded.Modele.GetProjet()), champ.TexteFormule.Langue),
                    generateur, EnumSensTraductionChamp.NomVersIdentifiant, ObjetBinded.Modele.GetProjet());
                champ.TexteFormule.SetTexte(formule, champ.TexteFormule.Langue, ObjetBinded);
                // Fields without a source field keep only their rewritten formula.
                if (champ.ChampSource != null)
                {
                    List<RetourAvecErreur<Champ>> retours = MoteurTraductionChampFormule.RetrouverChampsDansFormuleParIdentifiant(formule, generateur, false).Where(RetourChampFilter).ToList();
                    // The source field is re-bound only when exactly one candidate remains after
                    // RetourChampFilter. With zero or several matches, the previous ChampSource,
                    // type and qualification stay as they were.
                    if (retours.Count == 1)
                    {
                        champ.ChampSource = retours[0].Retour;
                        // The VM type and qualification are copied from the newly bound source
                        // field so the display matches the new model.
                        champVM.Type = TypeComposeChampVMHelper.ConvertTypeToVM(champ.ChampSource.Type, champ.ChampSource.ReferentielLocalisation);
                        champVM.Qualification = champ.ChampSource.Qualification;
                    }
                }

                // The aggregate function is reset and the field's rules and warnings re-checked,
                // since the new type may no longer allow the old function.
                champVM.ReinitialiserFonction();
                RegleHelper.Verifier(champVM.Regles);
                RegleHelper.Verifier(champVM.Avertissements);
            }

            // Where and Having filters go through the same round-trip. Only entries of type Filtre
            // in the enumerated groups are touched.
            foreach (MyKernel.BI.BI.Classe.Filtre filtre in ObjetBinded.FiltreWhere.Enumerer().Concat(ObjetBinded.FiltreHaving.Enumerer()).OfType<MyKernel.BI.BI.Classe.Filtre>())
            {
                string formuleFiltre = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                    new TexteFormule(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(filtre.TexteFormuleTelbeZa, generateurInitial, EnumSensTraductionChamp.IdentifiantVersNom, ObjetBinded.Modele.GetProjet()), filtre.TexteFormuleTelbeZa.Langue),
                    generateur, EnumSensTraductionChamp.NomVersIdentifiant, ObjetBinded.Modele.GetProjet());
                filtre.TexteFormuleTelbeZa.SetTexte(formuleFiltre, filtre.TexteFormuleTelbeZa.Langue, ObjetBinded);
                // A filter field owned by a Modele is replaced by the field of the same name in
                // the current model. When no name matches, the filter gets whatever
                // GetByNomOrDefault returns.
                if (filtre.Champ?.Owner is Modele)
                {
                    filtre.Champ = NomHelper.GetByNomOrDefault(((IChampOwner)ObjetBinded.Modele).EnumererChampDest<Champ>(), filtre.Champ.Nom);
                }

                // Only Entre filters have two bound fields. Both are re-bound by name in the same
                // way as the main field.
                if (filtre.FiltreType == EnumFiltre.Entre)
                {
                    if (filtre.ChampDest1?.Owner is Modele)
                    {
                        filtre.ChampDest1 = NomHelper.GetByNomOrDefault(((IChampOwner)ObjetBinded.Modele).EnumererChampDest<Champ>(), filtre.ChampDest1.Nom);
                    }
                    if (filtre.ChampDest2?.Owner is Modele)
                    {
                        filtre.ChampDest2 = NomHelper.GetByNomOrDefault(((IChampOwner)ObjetBinded.Modele).EnumererChampDest<Champ>(), filtre.ChampDest2.Nom);
                    }
                }
            }

            // After the model objects are updated, the filter view models of both builders are
            // synced and their compatibility rules re-checked.
            EnumerableHelper.ForEach(FiltreWhereBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>(), FiltreAction);
            FiltreWhereBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            EnumerableHelper.ForEach(FiltreHavingBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>(), FiltreActionB);
            FiltreHavingBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            RegleHelper.Verifier(TableauCroiseVM.Regles);
            RegleHelper.Verifier(ListingVM.Regles);
            RegleHelper.Verifier(CelluleVM.Regles);
            RegleHelper.Verifier(ProprieteGenerale.Regles);
            RegleHelper.Verifier(ProprieteTableauCroise.Regles);
            RegleHelper.Verifier(ProprieteListing.Regles);
            RegleHelper.Verifier(ProprieteGraphique.Regles);
            RegleHelper.Verifier(ProprieteJauge.Regles);
            RegleHelper.Verifier(base.Regles);
        }

        #endregion

        #region IsValide

        /// <summary>
        /// Only the field view and final report view are validated. In any other builder state the
        /// report counts as valid.
        /// </summary>
        public override RetourAvecErreur IsValide()
        {
            if (!ExtensionsHelper.IsIn(EtatVisualisationBuilder, new EnumEtatVisualisationBuilder[] { EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal }))
            {
                return RetourAvecErreur.OperationReussie;
            }

            string titre;
            // The title depends on the report kind. A sub-report test comes first, so a sub-report
            // gets its own named title even if it is also flagged as a multi-report.
            if (ObjetBinded.IsSousReport)
            {
                titre = string.Format(Traduction.rs_ReportXInvalide, Nom);
            }
            else if (ObjetBinded.IsMultiReport)
            {
                titre = Traduction.rs_ReportFinalInvalide;
            }
            else
            {
                titre = Traduction.rs_ReportInvalide;
            }

            RetourAvecListErreur erreurs = CollecterErreurs();
            // With exactly one error, its message is joined onto the title as a single message.
            // With more, the title and the combined message are passed separately.
            if (erreurs.Erreurs.Count == 1)
            {
                return new RetourAvecErreur(false, titre + TextFormatHelper.GetString(-1113802923) + erreurs.MessageErreur, null, false, null);
            }
            if (erreurs.Erreurs.Count > 0)
            {
                return new RetourAvecErreur(false, titre, erreurs.MessageErreur, false, null);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Builds the list of validation errors in a fixed order: required fields, KI rules, Where
        /// filters, zone name, report fields, chart-type combination, multi-report links and
        /// sub-reports. The base class check runs last. A missing model complement returns at once
        /// with a single error, because the other checks depend on it.
        /// </summary>
        private RetourAvecListErreur CollecterErreurs()
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (!ExtensionsHelper.IsIn(EtatVisualisationBuilder, new EnumEtatVisualisationBuilder[] { EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal }))
            {
                return retour;
            }

            if (complementModele == null)
            {
                retour.Add(new RetourAvecErreur(false, Traduction.rs_ProblemeInitialisationComplementModele, null, false, null));
                return retour;
            }

            if (!RegleChampsNecessaires.IsRespected)
            {
                retour.Erreurs.Add(new RetourAvecErreur(false, RegleChampsNecessaires.Description, null, false, null));
            }
            if (!GetReportKiRules().IsRespected)
            {
                retour.Erreurs.Add(new RetourAvecErreur(false, GetReportKiRules().Description, null, false, null));
            }

            RetourAvecErreur retourFiltres = FiltreWhereBuilder.FiltreGroupe.IsValide();
            if (!retourFiltres.IsOperationReussie)
            {
                retour.Erreurs.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_DesFiltreSontEnErreurX, retourFiltres.MessageErreur), null, false, null));
            }
            if (!RegleNomZone.IsRespected)
            {
                retour.Erreurs.Add(new RetourAvecErreur(false, RegleNomZone.Description, null, false, null));
            }

            RetourAvecErreur retourChamps = VerifierChampsReport();
            if (!retourChamps.IsOperationReussie)
            {
                retour.Erreurs.Add(retourChamps);
            }

            // The chart check applies only when the report runs with a chart. It adds the main
            // chart type to the per-series override types.
            if (ProprieteGraphique != null && ObjetBinded.ProprieteGraphique.IsExecuterAvecGraphe)
            {
                EnumTypeGraphique typeGraphe = ObjetBinded.ProprieteGraphique.TypeGraphe;
                List<EnumTypeGraphique> types = ObjetBinded.ProprieteGraphique.SurchargeSerie.Select(SurchargeSerieTypeGetter).ToList();
                types.Add(typeGraphe);
                // An error is added when at least two of those types pass TypeGraphiqueFilter and
                // at least one matches TypeGraphiqueFilterB. A single chart type can never trigger
                // it.
                if (types.Count(TypeGraphiqueFilter) >= 2)
                {
                    if (types.Any(TypeGraphiqueFilterB))
                    {
                        retour.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_UnGraphique3DNePeutPasEtreCombined, null, false, null));
                    }
                }
            }

            if (ObjetBinded.IsMultiReport && MultiReportDC != null)
            {
                if (MultiReportDC.Liaisons != null)
                {
                    // Each link of the multi-report whose rename rule is broken adds an error
                    // carrying the link name and the rule description.
                    foreach (LiaisonVM liaison in MultiReportDC.Liaisons)
                    {
                        if (!liaison.renameRule.IsRespected)
                        {
                            retour.Erreurs.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_Liaison0DeuxPoints1, liaison.Nom, liaison.renameRule.Description), null, false, null));
                        }
                    }
                }

                // Each sub-report's problems are gathered into a separate list, so they appear as
                // one error entry naming that sub-report. The checks cover a forbidden report type
                // or a break, plus its own CollecterErreurs results filtered by
                // RetourErreurFilter. The check recurses through nested sub-reports.
                foreach (ReportVM sousReport in MultiReportDC.SousReports)
                {
                    RetourAvecListErreur erreursSousReport = new RetourAvecListErreur();
                    if (sousReport.ObjetBinded.TypeReport == EnumTypeReport.Invite)
                    {
                        erreursSousReport.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_SousReportInviteInterdit, null, false, null));
                    }
                    if (sousReport.ObjetBinded.TypeReport == EnumTypeReport.ListeDeroulante)
                    {
                        erreursSousReport.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_SousReportListeDeroulanteInterdit, null, false, null));
                    }
                    if (sousReport.ObjetBinded.HasRupture)
                    {
                        erreursSousReport.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_SousReportRuptureInterdit, null, false, null));
                    }
                    erreursSousReport.AddRange(sousReport.CollecterErreurs().Erreurs.Where(RetourErreurFilter));
                    if (erreursSousReport.Erreurs.Count > 0)
                    {
                        retour.Erreurs.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_SousReportXInvalideErreursY, sousReport.Nom, erreursSousReport.MessageErreur), null, false, null));
                    }
                }
            }

            // The base validation runs only while the collected result still reports success, so
            // its message is added only when none of the checks above found a problem.
            if (retour.IsOperationReussie)
            {
                RetourAvecErreur retourBase = base.IsValide();
                if (!retourBase.IsOperationReussie)
                {
                    retour.Add(retourBase);
                }
            }
            return retour;
        }

        #endregion

    }
}
