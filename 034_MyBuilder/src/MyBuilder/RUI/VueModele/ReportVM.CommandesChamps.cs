/*
 * Wires the report editor's field commands: adding threshold, list, calculated, drop-down and
 * prompt fields, and editing, duplicating, previewing values, subtotals and report options. Each
 * ICommand property builds its DelegateCommand once, on first read, and caches it in a backing
 * field, so WPF bindings always get the same instance. Field creation goes through
 * FabriqueChampReport, then a Fonction is set on the field, then NouveauChampReport is called.
 * Most dialog handlers re-run the report rule checkers (RegleVM, RegleNomZone and the
 * GetReport…Rules helpers) once the window closes, so validation reflects what the dialog changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.DTO;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Helper;
using MyBuilder.RUI.Interface;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyBuilder.RUI.Vue.DragAndDropManager;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Validation;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Parser;
using MyKernel.RPC.Client.DC;
using MyKernel.RPC.Client.Prestataire;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Helpers;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM
    {
        #region Méthodes privées

        /// <summary>
        /// Creates a measure-qualified field flagged as the high threshold. Unlike the low
        /// threshold command, nothing here checks whether SeuilHaut already holds a field.
        /// </summary>
        private void NouveauSeuilHaut()
        {
            var champKpi = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Mesure);
            champKpi.Fonction = EnumFonction.SeuilHaut;
            NouveauChampReport(champKpi);
        }

        #region Command

        #region KPI1

        /// <summary>
        /// Built lazily on first access and kept in its backing field afterwards, so every binding
        /// shares one command instance.
        /// </summary>
        public ICommand NouveauSeuilBasCommand
        {
            get { return commandeCouper ?? (commandeCouper = new DelegateCommand(AjouterSeuilBas, CanAjouterSeuilBas)); }
        }

        /// <summary>
        /// Only one low threshold may exist: the command is disabled as soon as SeuilBas contains
        /// any field.
        /// </summary>
        private bool CanAjouterSeuilBas()
        {
            return !SeuilBas.Any();
        }

        /// <summary>
        /// Same creation path as NouveauSeuilHaut, but the field's Fonction is SeuilBas.
        /// </summary>
        private void AjouterSeuilBas()
        {
            var champKpi1 = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Mesure);
            champKpi1.Fonction = EnumFonction.SeuilBas;
            NouveauChampReport(champKpi1);
        }

        #endregion

        public ICommand NouveauChampReportCommand
        {
            get { return commandeSupprimer ?? (commandeSupprimer = new DelegateCommand(AjouterChampReport, CanAjouterChampReport)); }
        }

        /// <summary>
        /// Limits how many fields a report can hold. Outside the condition center, drop-down and
        /// prompt reports accept a single field, so the command turns off once their list is
        /// non-empty. Every other report type, and every report while IsConditionCenter is true,
        /// has no limit.
        /// </summary>
        private bool CanAjouterChampReport()
        {
            if (!IsConditionCenter)
                switch (SelectedTypeReportVM)
                {
                    case EnumTypeReportVM.ListeDeroulante:
                        return !ListeChampsListeDeroulante.Any(); 
                    case EnumTypeReportVM.Invite:
                        return !ListeChampsInvite.Any();
                }
            return true;
        }

        /// <summary>
        /// Chooses qualification and Fonction from the report type. Listing and ListingTcd give a
        /// measure with Fonction Liste. Cellule and KPI give a measure with Fonction Calcule.
        /// Drop-down and prompt reports give a dimension with the matching Fonction.
        /// TableauCroiseTcd and any other type create nothing.
        /// </summary>
        private void AjouterChampReport()
        {
            switch (SelectedTypeReportVM)
            {
                case EnumTypeReportVM.Listing:
                case EnumTypeReportVM.ListingTcd:
                    {
                        var champListe = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Mesure);
                        champListe.Fonction = EnumFonction.Liste;
                        NouveauChampReport(champListe);
                    }
                    break;
                case EnumTypeReportVM.Cellule:
                case EnumTypeReportVM.KPI:
                    {
                        var champCalcule = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Mesure);
                        champCalcule.Fonction = EnumFonction.Calcule;
                        NouveauChampReport(champCalcule);
                    }
                    break;
                case EnumTypeReportVM.ListeDeroulante:
                    {
                        var champLD = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Dimension);
                        champLD.Fonction = EnumFonction.ListeDeroulante;
                        NouveauChampReport(champLD);
                    }
                    break;
                case EnumTypeReportVM.Invite:
                    {
                        var champInvite = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Dimension);
                        champInvite.Fonction = EnumFonction.Invite;
                        NouveauChampReport(champInvite);
                    }
                    break;
                case EnumTypeReportVM.TableauCroiseTcd:
                    break;
                default:
                    break;
            }
        }

        public ICommand ProprieteChampReportChampCommand
        {
            get { return commandeRenommer ?? (commandeRenommer = new DelegateCommand<ChampReportVM>(EditerChampReport, CanEditerChampReport)); }
        }

        /// <summary>
        /// Shared by the properties and duplicate commands: both need a report source and a target
        /// field.
        /// </summary>
        private bool CanEditerChampReport(ChampReportVM c)
        {
            return ObjetBinded.Source != null && c != null;
        }

        /// <summary>
        /// Opens the field properties dialog. The dialog gets the field's view model, its bound
        /// object, this report, the shared undo/redo manager, the spreadsheet elements and the line
        /// enumeration.
        /// </summary>
        internal void EditerChampReport(ChampReportVM c)
        {
            ChampPropertiesVM d = new ChampPropertiesVM(c, c.ObjetBinded, this, UndoRedoManager, BuilderDC.ElementsTableur, EnumerateLignes);
            WindowManager.ShowWindow(new FieldPropertiesWindow(d), d);
        }


        public ICommand CalculSurChampAgregedCommand
        {
            get { return calculSurChampAgregedCmd ?? (calculSurChampAgregedCmd = new DelegateCommand<ChampReportVM>(CalculerSurChampAgrege, CanCalculerSurChampAgrege)); }
        }

        /// <summary>
        /// Opens the calculation dialog for an aggregated field. The report rules and RegleVM are
        /// checked again only when the window returns true.
        /// </summary>
        private void CalculerSurChampAgrege(ChampReportVM c)
        {
            WindowHelper.SetCursorWait();
            ProprieteCalculDC d = new ProprieteCalculDC(c, this);
            if (WindowManager.ShowWindow(new CalculatedPropertyWindow(d), d))
            {
                GetReportKwRules().Verifier();
                RegleVM.Verifier();
            }
        }

        /// <summary>
        /// Available only for fields whose aggregation reports IsAgreged.
        /// </summary>
        private bool CanCalculerSurChampAgrege(ChampReportVM c)
        {
            return c != null && c.ObjetBinded.Agregation.IsAgreged();
        }

        public ICommand DoubleClickSeuilCommand
        {
            get { return commandeDeplacerHaut ?? (commandeDeplacerHaut = new DelegateCommand<EnumFonction>(HandleSeuilDoubleClick)); }
        }

        /// <summary>
        /// If the double-clicked threshold does not exist yet, the cell view model adds it; if it
        /// exists, it opens for editing. Any Fonction other than SeuilHaut or SeuilBas is ignored.
        /// For example, SeuilBas with an empty SeuilBas list adds one, and a second double-click
        /// edits it.
        /// </summary>
        private void HandleSeuilDoubleClick(EnumFonction c)
        {
            if (c == EnumFonction.SeuilHaut && !SeuilHaut.Any())
                this.CelluleVM.AjouterSeuil(EnumFonction.SeuilHaut);
            else if (c == EnumFonction.SeuilBas && !SeuilBas.Any())
                this.CelluleVM.AjouterSeuil(EnumFonction.SeuilBas);
            else if (c.IsIn(EnumFonction.SeuilBas, EnumFonction.SeuilHaut))
                this.CelluleVM.EditerSeuil(c);
        }

        public ICommand VoirValeursChampReportCommand
        { get { return commandeDeplacerBas ?? (commandeDeplacerBas = new DelegateCommand(VoirValeursChampReport, CanVoirValeursChampReport)); } }

        /// <summary>
        /// Needs a report source, a selected report field and a selected complement model. The last
        /// one supplies the model used to resolve field identifiers during parsing.
        /// </summary>
        private bool CanVoirValeursChampReport()
        {
            return ObjetBinded.Source != null && SelecteurChampReport.SelectedItem != null && SelectedComplementModeleVM != null;
        }

        private void VoirValeursChampReport()
        {
            Champ c = SelecteurChampReport.SelectedItem.ObjetBinded;
            VoirValeurChamp(c);
        }

        /// <summary>
        /// Shows a field's values. Aggregated fields are refused with an information message. The
        /// source must validate and load. The formula is then parsed against the selected
        /// complement model. When the model is a ModeleFichier, its regional number and date
        /// formats are passed in; otherwise null is passed for both.
        /// </summary>
        internal void VoirValeurChamp(Champ c)
        {
            try
            {
                // Values of aggregated fields cannot be computed row by row here, so the user is
                // told and nothing else runs.
                if (c.Calcul == EnumCalcul.Agrege)
                {
                    Prompt.ShowInformation(Traduction.rs_ChampTableurVisualisationImpossible);
                    return;
                }
                if (!ValidateAndLoadSource())
                    return;

                ModeleFichier m = ObjetBinded.Modele as ModeleFichier;

                IRetourAvecErreur<FormuleBase> f = Interpreteur.Interpreter(c.TexteFormule, false, new ContainerGenerateurIdentifiantChamp(SelectedComplementModeleVM.ObjetBinded.Modele, ObjetBinded), ObjetBinded.Modele, ObjetBinded.GetProjet(),
                        m == null ? null : OptionRegionaleHelper.GetNumberFormatInfo(m),
                        m == null ? null : OptionRegionaleHelper.GetDateTimeFormatInfo(m), null);

                // A parse failure blocks the preview only when the formula has source text. An
                // empty formula goes on to the value loader even if parsing did not succeed.
                if (!string.IsNullOrEmpty(c.TexteFormule.TexteOrigine) && !f.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(f);
                    return;
                }

                BaseDeDonnee baseDeDonnee = null;
                // Multi-reports have no single database. Otherwise the first database of the
                // model's internal connection is used, and it stays null when the model has no
                // such connection.
                if (!ObjetBinded.IsMultiReport)
                {
                    ConnexionBaseDeDonnee connexionBaseDeDonnee = (ObjetBinded.Modele as Modele)?.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Interne);
                    if (connexionBaseDeDonnee != null)
                        baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.First();
                }

                // The source file manager is passed only when the source is a
                // SourceReportProjetBuilder; for any other source it is null.
                SourceReportProjetBuilder s = ObjetBinded.Source as SourceReportProjetBuilder;
                GestionnaireFichierSource gestionnaire = s == null ? null : s.SourceProjet.Gestionnaire;

                ChampValueLoader vm = new ChampValueLoader(c, ObjetBinded, baseDeDonnee, BuilderDC.GetWorkerManager(), GetPreferenceBuilder(), gestionnaire);
                WindowManager.ShowWindow(new FormVoirValeurChamp(vm), vm);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Keeps only the ChampComplementVM items from the destination selector's multi-selection,
        /// skipping items of any other type.
        /// </summary>
        private IEnumerable<ChampComplementVM> GetChampsDestinationSelectionnes()
        {
            return SelecteurChampDestination.SelectedItems.OfType<ChampComplementVM>();
        }

        public ICommand VoirValeursChampModeleCommand
        { get { return commandeAjouterColonne ?? (commandeAjouterColonne = new DelegateCommand(VoirValeursChampModele, CanVoirValeursChampModele)); } }

        /// <summary>
        /// Enabled only when exactly one destination field is selected and it is not one of the
        /// complement's report-calculated fields. Because &amp;&amp; binds tighter than ||, the
        /// last test passes when the published model exists and does not load its ETL by report, or
        /// when the field is not aggregated.
        /// </summary>
        private bool CanVoirValeursChampModele()
        {
            ChampComplementVM c = GetChampsDestinationSelectionnes().GetPremierSiUnique();
            return c != null && SelectedComplementModeleVM.ChampsCalculedReport.All(a => (object)a != c) && (modelePublieVM != null && modelePublieVM.ObjetBinded.ChargementETL != EnumChargementETL.Report || !c.ObjetBinded.IsAgrege);
        }

        /// <summary>
        /// Multi-reports preview the single selected destination field through VoirValeurChamp.
        /// Single reports go through IsClickDetailValeur.
        /// </summary>
        private void VoirValeursChampModele()
        {
            if (ObjetBinded.IsMultiReport)
                this.VoirValeurChamp(GetChampsDestinationSelectionnes().First().ObjetBinded);
            else
                IsClickDetailValeur();
        }

        public ICommand DupliquerChampCommand
        {
            get { return commandeAjouterLigne ?? (commandeAjouterLigne = new DelegateCommand<ChampReportVM>(Dupliquer, CanEditerChampReport)); }
        }

        /// <summary>
        /// Duplicates a report field. It takes a name that is unique among the sibling fields,
        /// builds a field that is a measure only if the original's Fonction is Mesure and a
        /// dimension otherwise, and copies the original's content with default copy arguments. The
        /// name and a fresh identifier are then set so the copy does not keep the original's. The
        /// add goes through the undo manager at index -1, the copy is selected, and the zone name
        /// rule is checked again.
        /// </summary>
        private void Dupliquer(ChampReportVM c)
        {
            string p = NomHelper.NouveauNom(c.GetListeChamps(), c.Nom, false, false);
            ChampReport d = FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, c.Fonction == EnumFonction.Mesure ? EnumQualification.Mesure : EnumQualification.Dimension);
            d.Copy(c.ObjetBinded, CopyArgs.Defaut);
            d.Nom = p;
            GenerateurIdentifiant.GenererEtModifierId<IChampBase>(ObjetBinded, d, true, p);
            ChampReportVM dVM = new ChampReportVM(d, c.Fonction, UndoRedoManager, c.GetListeChamps(), SelecteurChampReport, false, this);
            AddChampUndo e = new AddChampUndo(dVM, -1, this);
            UndoRedoManager.AjouterEtDo(e);
            dVM.IsSelected = true;
            RegleNomZone.Verifier();
        }

        public ICommand AjouterDansMesChampCalculedCommand
        {
            get { return ajouterDansMesChampCalculedCmd ?? (ajouterDansMesChampCalculedCmd = new DelegateCommand(AjouterDansMesChampCalculed, CanAjouterDansMesChampCalculed)); }
        }

        /// <summary>
        /// Besides checking that there is a single-report source, a selected field and a complement
        /// model, this regenerates the selected field's formula, so FormuleTelbeZa matches its
        /// current text. It allows the action only when that formula is fully compatible with
        /// internal execution, or with SQL under the model's internal execution mode.
        /// </summary>
        private bool CanAjouterDansMesChampCalculed()
        {
            if (ObjetBinded.Source != null &&
                !ObjetBinded.Source.IsMultiReport
                && SelecteurChampReport.SelectedItem != null
                && SelectedComplementModeleVM != null)
            {
                SelecteurChampReport.SelectedItem.ObjetBinded.GenererFormule(false);
                FormuleBase organisationSQL = SelecteurChampReport.SelectedItem.ObjetBinded.FormuleTelbeZa;
                bool isSqlPossible = ObjetBinded.Modele.IsTraductionSQLPossible(EnumTypeExecution.Interne);
                return organisationSQL != null && (organisationSQL.IsFormuleEntierementCompatibleInterne() || organisationSQL.IsFormuleEntierementCompatibleSQL(EnumTypeExecution.Interne, isSqlPossible));
            }
            else
                return false;
        }

        /// <summary>
        /// Promotes the selected report field to a calculated field on the complement model, as one
        /// undoable step. If the formula uses other report fields, CreerChampCalculedReport handles
        /// it. Otherwise a plain ChampCalculed is built here.
        /// </summary>
        private void AjouterDansMesChampCalculed()
        {
            List<Champ> l = new List<Champ>();
            SelecteurChampReport.SelectedItem.ObjetBinded.RemplirChampUtilise(l, SelecteurChampReport.SelectedItem.ObjetBinded.Owner, true);
            // RemplirChampUtilise fills l with the fields the formula references; any ChampReport
            // among them means the formula depends on report-level fields.
            if (l.OfType<ChampReport>().Any())
            {
                ComplementUndoRedo undoRedo = new ComplementUndoRedo(new CreerChampCalculedReport(SelectedComplementModeleVM, SelecteurChampReport.SelectedItem.ObjetBinded), SelectedComplementModeleVM, GetManagerProjetBuilder(), SelectedSourceBaseVM.ObjetBinded);
                UndoRedoManager.AjouterEtDo(undoRedo);
            }
            else
            {
                EnumLangue langue = SelecteurChampReport.SelectedItem.ObjetBinded.TexteFormule.Langue;
                string texteFormuleOriginal = SelecteurChampReport.SelectedItem.ObjetBinded.TexteFormule.TexteOrigine;

                // The copy keeps the report field's type, qualification and mask, and gets a name
                // unique among the model's destination and calculated fields. Its formula text is
                // set in the original language, so the text is not translated, before the formula
                // is generated.
                ChampCalculed item = new ChampCalculed(SelectedComplementModeleVM.ObjetBinded.Modele);

                item.Type = SelecteurChampReport.SelectedItem.Type.ConvertTypeToBI();
                item.Qualification = SelecteurChampReport.SelectedItem.Qualification;
                item.Masque = SelecteurChampReport.SelectedItem.ObjetBinded.Masque;
                item.Nom = NomHelper.NouveauNom(SelectedComplementModeleVM.ObjetBinded.GetChampsDestinationEtCalculed(), SelecteurChampReport.SelectedItem.Nom, false, false);
                item.Calcul = EnumCalcul.Calcule;
                GenerateurIdentifiant.GenererEtModifierId(SelectedComplementModeleVM.ObjetBinded, item, true, item.Nom);
                item.TexteFormule.SetTexte(texteFormuleOriginal, langue, this.ObjetBinded);
                item.GenererFormule(true);

                ComplementUndoRedo undoRedo = new ComplementUndoRedo(new CreerChampCalculed(SelectedComplementModeleVM, item), SelectedComplementModeleVM, GetManagerProjetBuilder(), this.ObjetBinded.Source.GetSource());
                UndoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        public ICommand ShowSousTotalCommand
        {
            get { return commandeAjouterFormule ?? (commandeAjouterFormule = new DelegateCommand<ChampReportVM>(ShowSousTotal, CanShowSousTotal)); }
        }

        /// <summary>
        /// Only fields whose view model accepts subtotals enable this command.
        /// </summary>
        private bool CanShowSousTotal(ChampReportVM c)
        {
            return c != null && c.IsAccepteSousTotal;
        }

        /// <summary>
        /// When the subtotal dialog is confirmed, the model totals flag is refreshed, and the
        /// field's sort and aggregation view models are rebuilt before the rules are checked.
        /// Without the rebuild they could keep showing the state from before the subtotal change.
        /// </summary>
        private void ShowSousTotal(ChampReportVM c)
        {
            try
            {
                WindowHelper.SetCursorWait();
                ReportFieldSubTotalVM vm = new ReportFieldSubTotalVM(c, this, UndoRedoManager);
                if (WindowManager.ShowWindow(new ContextWindow4(vm), vm))
                {
                    MettreAJourHasTotauxModeles();
                    c.InitialiserTriVM();
                    c.InitialiserAgregations();
                    GetReportKwRules().Verifier();
                    RegleVM.Verifier();
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        public ICommand AfficherOptionsCommand
        {
            get { return afficherOptionsCmd ?? (afficherOptionsCmd = new DelegateCommand(AfficherOptions)); }
        }

        /// <summary>
        /// Opens report options on the default tab. The totals flag and the KI, folder, report and
        /// zone name rules are re-evaluated whatever result the window returns.
        /// </summary>
        private void AfficherOptions()
        {
            WindowHelper.SetCursorWait();
            ReportPropertiesVM vm = new ReportPropertiesVM(this, UndoRedoManager);

            WindowManager.ShowWindow(new ReportOptionsWindow(vm), vm);
            MettreAJourHasTotauxModeles();
            GetReportKiRules().Verifier();
            GetReportDossierRules().Verifier();
            RegleVM.Verifier();
            RegleNomZone.Verifier();
        }

        public ICommand AfficherOptionsMiseEnPageCommand
        {
            get { return afficherOptionsMiseEnPageCmd ?? (afficherOptionsMiseEnPageCmd = new DelegateCommand(AfficherOptionsMiseEnPage)); }
        }

        /// <summary>
        /// Same options window, opened on the page layout tab. Only the folder, report and zone
        /// name rules are checked again afterwards; the totals flag is left as it was.
        /// </summary>
        private void AfficherOptionsMiseEnPage()
        {
            WindowHelper.SetCursorWait();
            ReportPropertiesVM vm = new ReportPropertiesVM(this, UndoRedoManager)
            {
                OngletSelected = EnumOnglet.MiseEnPage
            };

            WindowManager.ShowWindow(new ReportOptionsWindow(vm), vm);
            GetReportDossierRules().Verifier();
            RegleVM.Verifier();
            RegleNomZone.Verifier();
        }

        public ICommand ModifierTypeGraphiqueSerieCommand
        {
            get { return commandeAjouterSousReport ?? (commandeAjouterSousReport = new DelegateCommand<ChampReportVM>(EditerTypeGraphiqueSerie, CanModifierTypeGraphiqueSerie)); }
        }

        /// <summary>
        /// Needs a field and a selected complement model; the command runs EditerTypeGraphiqueSerie
        /// on that field.
        /// </summary>
        private bool CanModifierTypeGraphiqueSerie(ChampReportVM c)
        {
            return c != null && SelectedComplementModeleVM != null;
        }
        #endregion
        #endregion
    }
}
