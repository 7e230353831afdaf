/*
 * Serves the report view model's field and selection logic. It maps each report field to the
 * collection for its role, and it answers which chart outputs an execution needs from the report
 * type and the fields flagged in one collection. It recomputes which row, column and listing
 * fields may carry subtotals. It re-selects an element by identifier across report fields,
 * favorites, the destination tree and links, and it opens the field-value viewer once the field
 * formula has been checked. Verification runs in a fixed order: keyword rules, then the
 * type-specific subtotal checks with mode-plan and dimension refreshes, then the rule view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Factory;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Utilitaire;
using MyBuilder.RUI.Vue;
using MyBuilder.RUI.Vue.FenetresFiltrees;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.VueModele.UC;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Attribut;
using MyKernel.RUI.VueModele.Interface;
using MyOffice.FW.Classe.Excel;
using MyBuilder.RUI.Vue.Fenetres;
using MyBuilder.RUI.VueModele.Regles;
using MyKernel.RUI.VueModele.Regles;
using GalroVik.RUI.Vue;
using MyBuilder.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyBuilder.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using IChampOwner = MyKernel.BI.BI.Interface.IChampOwner;
using BaseDeDonnee = MyKernel.BI.BI.Classe.BaseDeDonnee;
using IReport = MyBuilder.BI.BI.Classe.ReportExecutableBase;


namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable,
        IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
    {
        #region [Métier]

        /// <summary>
        /// Returns the collection that holds fields with the same Fonction as the given field.
        /// SeuilHaut and SeuilBas map to collections whose names lack the ListeChamps prefix. A new
        /// EnumFonction value without a case here falls into the default branch and throws.
        /// </summary>
        public virtual MyObservableChampReportCollection GetListeChamps(ChampReport champReport)
        {
            switch (champReport.Fonction)
            {
                case EnumFonction.Colonne:
                    return ListeChampsColonnes;
                case EnumFonction.Indicateur:
                    return ListeChampsIndicateurs;
                case EnumFonction.Ligne:
                    return ListeChampsLignes;
                case EnumFonction.Listing:
                    return ListeChampsListing;
                case EnumFonction.Cellule:
                    return ListeChampsCellules;
                case EnumFonction.Rupture:
                    return ListeChampsRuptures;
                case EnumFonction.ListeDeroulante:
                    return ListeChampsListeDeroulante;
                case EnumFonction.Invite:
                    return ListeChampsInvite;
                case EnumFonction.SeuilHaut:
                    return SeuilHaut;
                case EnumFonction.SeuilBas:
                    return SeuilBas;
                case EnumFonction.Segment:
                    return ListeChampsSegments;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Filters compose lazily on the single-argument overload: tableur fields are dropped
        /// unless requested, then only active ones are kept. For example, (false, true, true) keeps
        /// ruptures, removes tableur fields and returns active fields only. Because Where is
        /// deferred, the collections are read when the result is enumerated, not when it is
        /// returned.
        /// </summary>
        public IEnumerable<ChampReportVM> GetChampsReport(bool isIntegrerChampTableur, bool isIntegrerRupture, bool isOnlyIsActif)
        {
            IEnumerable<ChampReportVM> retour = GetChampsReport(isIntegrerRupture);

            if (!isIntegrerChampTableur)
                retour = retour.Where(c => !c.IsChampTableur);

            if (isOnlyIsActif)
                retour = retour.GetActifs();

            return retour;
        }

        #region [Public]

        /// <summary>
        /// Keyword rules are checked first, then the type-dependent subtotal, mode-plan and
        /// dimension updates, and the rule view model last.
        /// </summary>
        internal void VerifierReport()
        {
            this.GetReportKwRules().Verifier();
            this.VerifierTypeReport();
            this.RegleVM.Verifier();
        }

        /// <summary>
        /// Each IsExecuterAvec* predicate uses the same shape: a report-type guard, then Any over a
        /// single collection for one flag. It returns false when the guard fails, the collection is
        /// empty or no field carries the flag. Here the gauge property must also request a graph.
        /// </summary>
        internal bool IsExecuterAvecGraphe()
        {
            if (SelectedTypeReportVM == EnumTypeReportVM.Cellule && this.ObjetBinded.ProprieteJauge.IsExecuterAvecGraphe)
                return this.ListeChampsCellules.Any(c => c.IsWidgetNotHtiml);

            return false;
        }

        /// <summary>
        /// KPI reports read the same cell collection as the gauge check above but test
        /// IsWidgetHtml, while the gauge graph tests IsWidgetNotHtiml.
        /// </summary>
        internal bool IsExecuterAvecKpi()
        {
            if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
                return this.ListeChampsCellules.Any(c => c.IsWidgetHtml);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeGraphiqueCenter()
        {
            if (IsTypeGraphiqueCenter)
                return this.ListeChampsColonnes.Any(c => c.IsChampOutputDrawingCategorie);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeSecteurAnneau()
        {
            if (IsTypeSecteurAnneau)
                return this.ListeChampsIndicateurs.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheConditionCenter()
        {
            if (IsConditionCenter)
                return this.ListeChampsListeDeroulante.Any(c => c.IsChampOutputCondition);

            return false;
        }

        /// <summary>
        /// The choropleth and marker map checks share the IsTypeCarte guard but read separate
        /// indicator collections, so either can be true without the other.
        /// </summary>
        internal bool IsExecuterAvecGrapheTypeCarteChoroplethe()
        {
            if (IsTypeCarte)
                return this.ListeChampsIndicateursChoroplethe.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeCarteMarqueur()
        {
            if (IsTypeCarte)
                return this.ListeChampsIndicateursMarqueur.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeBullePoint()
        {
            if (IsTypeBullePoint)
                return this.ListeChampsLignes.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        /// <summary>
        /// The primary and secondary bubble/point checks read different graph-indicator collections
        /// under the same IsTypeBullePoint guard; the tertiary one below requires IsTypeBulle
        /// instead.
        /// </summary>
        internal bool IsExecuterAvecGrapheTypeBullePointPrimaire()
        {
            if (IsTypeBullePoint)
                return this.ListeChampsIndicateursGraphiques.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeBullePointSecondaire()
        {
            if (IsTypeBullePoint)
                return this.ListeChampsIndicateursGraphiquesSecondaires.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeBulle()
        {
            if (IsTypeBulle)
                return this.ListeChampsIndicateursGraphiquesTertiaires.Any(c => c.IsChampOutputDrawingValeur);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeWaterfallDescription()
        {
            if (IsWaterfall)
                return this.ListeChampsColonnes.Any(c => c.IsChampOutputWaterfallDescription);

            return false;
        }

        /// <summary>
        /// Among the waterfall checks, only the total-parent one also requires the report not to be
        /// a page.
        /// </summary>
        internal bool IsExecuterAvecGrapheTypeWaterfallTotalParent()
        {
            if (!IsPage && IsWaterfall)
                return this.ListeChampsLignes.Any(c => c.IsChampOutputWaterfallTotalParent);

            return false;
        }

        internal bool IsExecuterAvecGrapheTypeWaterfallValeur()
        {
            if (IsWaterfall)
                return this.ListeChampsIndicateurs.Any(c => c.IsChampOutputWaterfallValeur);

            return false;
        }

        #endregion



        #region [FiltreOwner]

        /// <summary>
        /// Forwards to BuilderDC and does nothing when BuilderDC is null.
        /// </summary>
        public void OnMiseAJourChampFavori(Champ champ, bool isFavori)
        {
            this.BuilderDC?.OnMiseAJourChampFavori(champ, isFavori);
        }

        /// <summary>
        /// The favorites list is rebuilt only when its content disagrees with isFavori: the field
        /// is absent but should be a favorite, or present but should not be. Fields are matched by
        /// reference on ObjetBinded. When the list already agrees, nothing is rebuilt.
        /// </summary>
        public void MiseAJourChampFavori(Champ champ, bool isFavori)
        {
            if (this.complementModele.ChampsFavoris.OfType<ChampComplementVM>().FirstOrDefault(c => c.ObjetBinded == champ) == null && isFavori
                || (this.complementModele.ChampsFavoris.OfType<ChampComplementVM>().FirstOrDefault(c => c.ObjetBinded == champ) != null && !isFavori))
            {
                this.complementModele.ReinitialiserFavoris();
            }
        }

        #endregion

        #region [ISelectable]

        /// <summary>
        /// Searches in order: report fields (tableur, ruptures and inactive included), favorites of
        /// the selected complement model, its destination tree, then MultiReportDC links. The first
        /// match is selected and the search stops. It exits at once without a Source, skips report
        /// fields when isChampReport is false, and never reaches links when no complement model is
        /// selected.
        /// </summary>
        internal void RefreshSelecteur(string Identifiant, bool isChampReport)
        {
            if (this.ObjetBinded.Source == null)
                return;

            if (isChampReport)
            {
                var ChampReportVM = this.GetChampsReport(true, true, false).GetByIdentifiant(Identifiant);

                if (ChampReportVM != null)
                {
                    ChampReportVM.IsSelected = true;
                    return;
                }
            }

            if (this.SelectedComplementModeleVM == null)
                return;

            // Favorites are searched before the destination tree, so a field present in both is
            // selected in the favorites list.
            var champVM = this.SelectedComplementModeleVM.ChampsFavoris.OfType<ChampComplementVM>().GetByIdentifiant(Identifiant);

            if (champVM != null)
            {
                if(this.SelectedComplementModeleVM != null)
                    this.SelectedComplementModeleVM.ElementIntoView = champVM;
                champVM.IsSelected = true;
                return;
            }

            var champTriVM = this.SelectedComplementModeleVM.ChampsDestinations.EnumererArbreChamp().OfType<ChampComplementVM>().GetByIdentifiant(Identifiant);

            if (champTriVM != null)
            {
                if(this.SelectedComplementModeleVM != null)
                    this.SelectedComplementModeleVM.ElementIntoView = champTriVM;

                champTriVM.IsSelected = true;
                return;
            }

            // Links are matched on Nom, not on an identifier; with no MultiReportDC the
            // null-conditional yields null and nothing is selected.
            var liaisonVM = this.MultiReportDC?.Liaisons.GetByNomOrDefault(Identifiant, l => l.Nom);
            if (liaisonVM != null)
            {
                liaisonVM.IsSelected = true;
                return;
            }
        }

        #endregion

        #endregion


        /// <summary>
        /// Only the first selected item of the destination selector is used; an empty selection or
        /// an item that is not a ChampComplementVM does nothing.
        /// </summary>
        private void IsClickDetailValeur()
        {
            var champVM = this.SelecteurChampDestination.SelectedItems.FirstOrDefault() as ChampComplementVM;

            if (champVM != null)
                this.IsClickDetailValeur(champVM.ObjetBinded);
        }

        /// <summary>
        /// For system sources it first requires a defined connection type. It then interprets the
        /// formula, validates and loads the source, and opens the viewer when the formula is empty
        /// or interprets cleanly; otherwise the interpretation errors are shown. Every exception is
        /// logged and shown, and the finally block resets the cursor on every path, early returns
        /// included.
        /// </summary>
        internal void IsClickDetailValeur(Champ champ)
        {
            try
            {

                // The model comes from the field owner: either a Modele directly or the Modele of
                // a ComplementModele; any other owner throws InterneException, which the catch
                // below reports.
                if (this.ObjetBinded.Source != null && this.ObjetBinded.Source.IsMySystem)
                {
                    var modele = champ.Owner as Modele;
                    if (modele == null)
                    {
                        var compléement = champ.Owner as ComplementModele;
                        if (compléement != null)
                            modele = (Modele)compléement.Modele;
                        else
                            throw new InterneException("");
                    }
                    var connexionModele = modele.GetConnexionBaseDeDonneeModele(EnumTypeExecution.ExecutionReel);
                    if (connexionModele != null)
                    {
                        // A missing connection passes this check; only an existing connection with
                        // an undefined type stops the method with an information prompt.
                        if (!connexionModele.IsConnexionTypeDefini)
                        {
                            Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_ConnexionNonDefiniVerifierEnregistrement71);
                            return;
                        }
                    }
                }

                var modeleParent = this.ObjetBinded.Modele as ModeleFichier;

                // The identifier generator spans the complement model, the report and the model.
                // Number and date formats are passed only when the model is a ModeleFichier and
                // are null otherwise. The result is used only after ValidateAndLoadSource
                // succeeds.
                var retourTester = Interpreteur.Interpreter(champ.TexteFormule, false, new ContainerGenerateurIdentifiantChamp(new IChampOwner[] { this.ObjetBinded.Source.GetComplementModele(this.ObjetBinded.Modele), this.ObjetBinded, this.ObjetBinded.Modele }), this.ObjetBinded.Modele, this.ObjetBinded.GetProjet(), modeleParent?.GetNumberFormatInfo(), modeleParent?.GetDateTimeFormatInfo());

                if (!ValidateAndLoadSource())
                    return;

                // An empty original formula text opens the viewer whatever the interpretation
                // result was.
                if (string.IsNullOrEmpty(champ.TexteFormule.TexteOrigine) || retourTester.IsOperationReussie)
                {
                    var connexionModele = ((Modele)this.ObjetBinded.Modele).GetConnexionBaseDeDonneeModele(EnumTypeExecution.ExecutionReel);

                    // Takes the first database of the real-execution connection, or null when the
                    // model has no such connection.
                    var baseDeDonnee = connexionModele?.BaseDeDonnees.First();

                    // Both viewer branches receive ObjetBinded.Gestionnaire, so it is generated
                    // here and a failed generation stops before any viewer is built.
                    var retour = this.ObjetBinded.GenererGestionnaireFichier();

                    if (!retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour, string.Empty);
                        return;
                    }

                    VoirValeurChampVM valeurChampVM;
                    // Multi-reports use ChampValueLoader. Other reports build VoirValeurChampVM in
                    // real execution, with the project source taken from a
                    // SourceReportProjetBuilder; the cast gives null for any other source type.
                    if (this.ObjetBinded != null && this.ObjetBinded.IsMultiReport)
                    {
                        valeurChampVM = new ChampValueLoader(
                            champ,
                            this.ObjetBinded,
                            baseDeDonnee,
                            this.BuilderDC.GetAllChampReportVmActifs(),
                            this.GetPreferenceBuilder(),
                            this.ObjetBinded.Gestionnaire);
                    }
                    else
                    {
                        valeurChampVM = new VoirValeurChampVM(
                            (SourceProjetClient)(this.ObjetBinded.Source as SourceReportProjetBuilder)?.SourceProjet,
                            (Modele)this.ObjetBinded.Modele,
                            baseDeDonnee,
                            champ,
                            this.BuilderDC.GetAllChampReportVmActifs(),
                            (PreferenceBase)this.GetPreferenceBuilder(),
                            this.ObjetBinded.Gestionnaire,
                            EnumTypeExecution.ExecutionReel,
                            -1,
                            true);
                    }

                    WindowManager.ShowWindow(new FormVoirValeurChamp(valeurChampVM), valeurChampVM, true, true);
                }
                else
                {
                    Prompt.ShowRetourAvecErreur(retourTester, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Only raises PropertyChanged for the key held in cleFormuleFonction.
        /// </summary>
        private void IncrementeNom()
        {
            base.OnPropertyChanged(cleFormuleFonction);
        }

        /// <summary>
        /// Stores the base name, then tries base+1, base+2 and so on, marking the report as having
        /// a zone each time, until RegleNomZone is respected. For example, "Zone" tries "Zone1",
        /// then "Zone2" if the rule rejects "Zone1". The loop has no upper bound and ends only when
        /// the rule passes.
        /// </summary>
        internal void TesterNomZone(string name)
        {
            baseNom = name;
            var valeur = 1;
            do
            {
                this.ProprieteGenerale.SetNomZoneReport(this.baseNom + valeur++);
                this.ProprieteGenerale.SetHasZoneReport(true);
                this.RegleNomZone.Verifier();
            }
            while (!this.RegleNomZone.IsRespected);
        }

        /// <summary>
        /// Cross tabs and the center graph, sector/ring and point types share the cross-tab
        /// subtotal rules, and listings use their own. Other types get no subtotal check, but
        /// mode-plan and dimension refreshes run for every type.
        /// </summary>
        internal void VerifierTypeReport()
        {
            if (this.SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd) || this.IsGraphiqueOuSecteurAnneauOuPointCenter)
            {
                this.VerifierTableauCroise();
            }
            else if (this.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd))
            {
                this.VerifierListing();
            }
            this.MiseAJourCartographieSelecteur();
            this.MiseAJourFonction();
        }

        /// <summary>
        /// Field names are checked first. Then each destination-tree field whose identifier matches
        /// a favorite is flagged as favorite; flags are only set to true here, never cleared.
        /// </summary>
        private void MiseAJourSourceSelecteur()
        {
            if (this.SelectedComplementModeleVM == null) return;

            this.SelectedComplementModeleVM.VerifierNomsChamps();
            var champsDestination = this.SelectedComplementModeleVM.ChampsDestinations.EnumererArbreChamp().OfType<ChampComplementVM>().ToList();
            foreach (var champFavori in this.SelectedComplementModeleVM.ChampsFavoris)
            {
                var champs = champsDestination.GetByIdentifiant(champFavori.ObjetBinded.Identifiant);
                if (champs != null)
                {
                    champs.IsFavori = true;
                }
            }
        }

        /// <summary>
        /// Rows and columns follow the same rule, where the first failing condition wins: unsorted,
        /// inactive, or last active field of its list; otherwise subtotals are accepted. Example
        /// rows A and B sorted and active and C sorted but inactive: A is accepted, B is refused as
        /// last active, C is refused as inactive.
        /// </summary>
        private void VerifierTableauCroise()
        {
            foreach (var champRapportVM in this.ListeChampsLignes)
            {
                if (champRapportVM.TypeTri == EnumTri.Aucun)
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreTriePourAjouterSousTotal;
                }
                else if (!champRapportVM.IsActif)
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreActifPourAjouterSousTotal;
                }
                else if (champRapportVM == this.ListeChampsLignes.GetActifs().Last())
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampNeDoitPasEtreLeDernierPourSousTotal;
                }
                else
                {
                    champRapportVM.IsAccepteSousTotal = true;
                    // The context-menu hint is set unless ShowSousTotal is false, in which case
                    // the description is cleared.
                    champRapportVM.DescriptionSousTotal = (champRapportVM.ShowSousTotal != false) ? MyTranslation.FW.Traduction.rs_LesSousTotauxAvancesAccessibleMenuContextuel : null;
                }
                // Every field is notified whatever branch it took, so the displayed subtotal state
                // follows the new IsAccepteSousTotal.
                champRapportVM.NotifierShowSousTotal();
            }

            foreach (var champRapportVM in this.ListeChampsColonnes)
            {
                if (champRapportVM.TypeTri == EnumTri.Aucun)
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreTriePourAjouterSousTotal;
                }
                else if (!champRapportVM.IsActif)
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreActifPourAjouterSousTotal;
                }
                else if (champRapportVM == this.ListeChampsColonnes.GetActifs().Last())
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampNeDoitPasEtreLeDernierPourSousTotal;
                }
                else
                {
                    champRapportVM.IsAccepteSousTotal = true;
                    champRapportVM.DescriptionSousTotal = (champRapportVM.ShowSousTotal != false) ? MyTranslation.FW.Traduction.rs_LesSousTotauxAvancesAccessibleMenuContextuel : null;
                }
                champRapportVM.NotifierShowSousTotal();
            }
        }

        /// <summary>
        /// If no active aggregate field is sorted ascending or descending, every listing field is
        /// refused subtotals with the aggregate message; this includes the case of no active
        /// aggregates, since All on an empty list is true. Otherwise one field is barred as the
        /// last, and the other fields follow the sort and active rules.
        /// </summary>
        private void VerifierListing()
        {
            var identifiantChampAgrege = this.ListeChampsListing.GetActifs().Where(c => c.IsChampAgregat).ToList();
            if (identifiantChampAgrege.All(c => !c.TypeTri.IsIn(EnumTri.Croissant, EnumTri.Decroissant)))
            {
                foreach (var champRapportVM in this.ListeChampsListing)
                {
                    champRapportVM.IsAccepteSousTotal = false;
                    champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_IlFautChampsAgregesDansListingPourAjouterSousTotal;
                    champRapportVM.NotifierShowSousTotal();
                }
            }
            else
            {
                // This scan covers every non-aggregate field, active or not, while the alternative
                // on the next line takes only active ones.
                var isAucunTri = this.ListeChampsListing.Where(c => !c.IsChampAgregat).All(c => !c.TypeTri.IsIn(EnumTri.Croissant, EnumTri.Decroissant));
                // Example: X and Y non-aggregate and sorted with S aggregate gives Y barred as the
                // last active non-aggregate. If X and Y are unsorted, S, the highest-Ordre active
                // aggregate, is barred. Last is safe here because this branch requires at least
                // one sorted active aggregate.
                var dernierChampSansSousTotal = isAucunTri ? identifiantChampAgrege.OrderBy(c => c.Ordre).Last() : this.ListeChampsListing.GetActifs().LastOrDefault(c => !c.IsChampAgregat);
                foreach (var champRapportVM in this.ListeChampsListing)
                {
                    if (champRapportVM.TypeTri == EnumTri.Aucun)
                    {
                        champRapportVM.IsAccepteSousTotal = false;
                        champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreTriePourAjouterSousTotal;
                    }
                    else if (!champRapportVM.IsActif)
                    {
                        champRapportVM.IsAccepteSousTotal = false;
                        champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_UnChampDoitEtreActifPourAjouterSousTotal;
                    }
                    else if (champRapportVM == dernierChampSansSousTotal)
                    {
                        champRapportVM.IsAccepteSousTotal = false;
                        champRapportVM.DescriptionSousTotal = MyTranslation.FW.Traduction.rs_LeDernierChampNonAgregePeutPasAvoirSousTotal;
                    }
                    else
                    {
                        champRapportVM.IsAccepteSousTotal = true;
                        champRapportVM.DescriptionSousTotal = (champRapportVM.ShowSousTotal != false) ? MyTranslation.FW.Traduction.rs_LesSousTotauxAvancesAccessibleMenuContextuel : null;
                    }
                    champRapportVM.NotifierShowSousTotal();
                }
            }
        }

        /// <summary>
        /// Only rows, columns and listing fields get their mode plan refreshed; other collections
        /// are left as they are.
        /// </summary>
        internal void MiseAJourCartographieSelecteur()
        {
            foreach (var champReportVM in this.ListeChampsLignes)
                champReportVM.MettreAJourModePlan();
            foreach (var champReportVM in this.ListeChampsColonnes)
                champReportVM.MettreAJourModePlan();
            foreach (var champReportVM in this.ListeChampsListing)
                champReportVM.MettreAJourModePlan();
        }

        /// <summary>
        /// Refreshes the active-dimension state of the same three collections as the mode-plan
        /// update, in the same order.
        /// </summary>
        internal void MiseAJourFonction()
        {
            foreach (var champReportVM in this.ListeChampsLignes)
                champReportVM.MettreAJourDimensionActif();
            foreach (var champReportVM in this.ListeChampsColonnes)
                champReportVM.MettreAJourDimensionActif();
            foreach (var champReportVM in this.ListeChampsListing)
                champReportVM.MettreAJourDimensionActif();
        }
    }
}
