/*
 * Exposes, as part of the report view model, the field collections and expander captions used by
 * each kind of report, plus boolean flags derived from the selected report type, and the logic
 * that switches between report types. The report type is never stored here: SelectedTypeReportVM
 * reads it from ObjetBinded on every access, so each flag re-evaluates against the bound object.
 * The three Sync handlers rebuild ObjetBinded.ChampIndicateurs from view-model lists whenever a
 * watched collection changes. A user pick in the type selector reaches
 * OnTypeReportSelectionChanged, which calls ChangerTypeReport. SetTypeReportEtProprietes applies a
 * type, realigns the selector through UpdateSelectedTypeReport, and raises the dependent
 * notifications; the isSelectionInitiale flag keeps that realignment from being taken as a user
 * pick.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyBuilder.RUI.VueModele.Helper;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM
    {
        /// <summary>
        /// Caption for the indicator fields expander. Like most caption and collection properties
        /// below, it wraps a backing field with a private setter and raises no change notification,
        /// so only this class replaces the instance.
        /// </summary>
        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateurs
        {
            get { return nommableGraphique; }
            private set { nommableGraphique = value; }
        }

        /// <summary>
        /// Syncro vers la collection de BI
        /// </summary>
        private void SyncChampIndicateurs(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The handler ignores the event details and rebuilds the whole target list. Clearing
            // first keeps repeated events from duplicating entries: if listeChampsListing holds 3
            // fields, ChampIndicateurs holds those 3 after every event.
            ObjetBinded.ChampIndicateurs.Clear();
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsListing);
        }

        public MyObservableChampReportCollection ListeChampsIndicateursGraphiques
        {
            get { return collectionChampsJauge; }
            private set { collectionChampsJauge = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursGraphiques
        {
            get { return nommableJauge; }
            private set { nommableJauge = value; }
        }

        public MyObservableChampReportCollection ListeChampsIndicateursGraphiquesSecondaires
        {
            get { return collectionChampsCellule; }
            private set { collectionChampsCellule = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursGraphiquesSecondaires
        {
            get { return nommableCellule; }
            private set { nommableCellule = value; }
        }

        public MyObservableChampReportCollection ListeChampsIndicateursGraphiquesTertiaires
        {
            get { return collectionChampsCroise; }
            private set { collectionChampsCroise = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursGraphiquesTertiaires
        {
            get { return nommableCroise; }
            private set { nommableCroise = value; }
        }

        /// <summary>
        /// Syncro vers la collection de BI
        /// </summary>
        private void SyncChampIndicateursGraphiques(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Same clear-then-refill rebuild, appending four lists in a fixed order: graphique,
            // jauge, cellule, then croiseColonne. This handler, SyncChampIndicateurs and
            // SyncChampIndicateursCarto all replace the same ChampIndicateurs list, so whichever
            // one runs last decides its contents.
            ObjetBinded.ChampIndicateurs.Clear();
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsGraphique);
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsJauge);
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsCellule);
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsCroiseColonne);
        }

        protected virtual void RemplirChampsIndicateursGraphiques(List<ChampReport> listeARemplir, MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique positionIndicateur)
        {
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsLignesCarte
        {
            get { return nommableCroiseSousTitre; }
            private set { nommableCroiseSousTitre = value; }
        }

        public MyObservableChampReportCollection ListeChampsIndicateursChoroplethe
        {
            get { return collectionChampsCroiseSousTitre; }
            private set { collectionChampsCroiseSousTitre = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursChoroplethe
        {
            get { return nommableCroiseLigne; }
            private set { nommableCroiseLigne = value; }
        }

        public MyObservableChampReportCollection ListeChampsIndicateursMarqueur
        {
            get { return collectionChampsCroiseLigne; }
            private set { collectionChampsCroiseLigne = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursMarqueur
        {
            get { return nommableCroiseColonne; }
            private set { nommableCroiseColonne = value; }
        }

        public MyObservableChampReportCollection ListeChampsIndicateursInfobulle
        {
            get { return collectionChampsCroiseColonne; }
            private set { collectionChampsCroiseColonne = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsIndicateursInfobulle
        {
            get { return nommableCroiseValeur; }
            private set { nommableCroiseValeur = value; }
        }

        /// <summary>
        /// Syncro vers la collection de BI
        /// </summary>
        private void SyncChampIndicateursCarto(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Map variant of the rebuild: three lists appended in order. listeChampsCroiseColonne
            // is also appended by SyncChampIndicateursGraphiques.
            ObjetBinded.ChampIndicateurs.Clear();
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsCroiseSousTitre);
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsCroiseLigne);
            ObjetBinded.ChampIndicateurs.AddRange(listeChampsCroiseColonne);
        }

        protected virtual void RemplirChampsIndicateursCarto(List<ChampReport> listeARemplir, params MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte[] possibles)
        {
        }

        public virtual void VerifierQualiteDonneesLocalisation()
        {
        }

        public MyObservableChampReportCollection ListeChampsSegments
        {
            get { return collectionChampsCroiseValeur; }
            private set { collectionChampsCroiseValeur = value; }
        }


        /// <summary>
        /// True for both pivot variants, TableauCroiseTcd and ListingTcd.
        /// </summary>
        public bool IsSegmentsVisible
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListingTcd); }
        }

        /// <summary>
        /// ListingTcd counts as a listing too, so for that type IsListing, IsListingTCD and
        /// IsSegmentsVisible are all true.
        /// </summary>
        public bool IsListing
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Listing, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListingTcd); }
        }

        public bool IsRadar
        {
            get { return SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Radar; }
        }

        /// <summary>
        /// Each chart-family flag groups a base type with its stacked and 100% stacked variants.
        /// </summary>
        public bool IsGraphiqueCombined
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombine, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile100); }
        }

        public bool IsHistogramme
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Histogramme, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile100); }
        }

        public bool IsHistobarre
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Barre, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.BarreEmpile, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.BarreEmpile100); }
        }

        public bool IsAireCourbes
        {
            // Covers two families at once: the three area types and the three curve types.
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Aire, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.AireEmpile, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.AireEmpile100, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Courbe, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile100); }
        }

        public bool IsListingTCD
        {
            get { return SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListingTcd); }
        }

        public ListingVM ListingVM
        {
            get { return listingVm; }
        }

        public MyObservableChampReportCollection ListeChampsListing
        {
            get { return collectionChampsListingDetail; }
            private set { collectionChampsListingDetail = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsListing
        {
            get { return nommableListingDetail; }
            private set { nommableListingDetail = value; }
        }

        public bool IsCellule
        {
            get { return SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Cellule; }
        }

        public CelluleVM CelluleVM
        {
            get { return celluleVm; }
        }

        public MyObservableChampReportCollection ListeChampsCellules
        {
            get { return collectionChampsCelluleDetail; }
            private set { collectionChampsCelluleDetail = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsCellules
        {
            get { return nommableCelluleValeur; }
            private set
            {
                nommableCelluleValeur = value;
                OnPropertyChanged(nameof(LibelleExpanderChampsCellules));
            }
        }

        public MyObservableChampReportCollection SeuilBas
        {
            get { return collectionChampsCelluleValeur; }
            private set
            {
                // Besides its own name, the setter raises IsSeuilBas and IsSeuilBasValeur, because
                // both are computed from this collection and bindings would otherwise keep stale
                // values.
                collectionChampsCelluleValeur = value;
                OnPropertyChanged(nameof(SeuilBas));
                OnPropertyChanged(nameof(IsSeuilBas));
                OnPropertyChanged(nameof(IsSeuilBasValeur));
            }
        }

        public bool IsSeuilBas
        {
            // True as soon as the collection holds at least one field.
            get { return SeuilBas.Any(); }
        }

        public bool IsSeuilBasValeur
        {
            // Checking IsSeuilBas first keeps First() from throwing on an empty collection. Only
            // the first field's IsSeuilValeur is read; any further fields are ignored.
            get { return IsSeuilBas && SeuilBas.First().IsSeuilValeur; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderSeuilBas
        {
            get { return nommableCelluleFond; }
            private set
            {
                nommableCelluleFond = value;
                OnPropertyChanged(nameof(LibelleExpanderSeuilBas));
            }
        }

        public MyObservableChampReportCollection SeuilHaut
        {
            get { return collectionChampsCelluleFond; }
            private set
            {
                // Mirrors SeuilBas: the derived flags IsSeuilHaut and IsSeuilHautValeur are
                // notified along with the collection.
                collectionChampsCelluleFond = value;
                OnPropertyChanged(nameof(SeuilHaut));
                OnPropertyChanged(nameof(IsSeuilHaut));
                OnPropertyChanged(nameof(IsSeuilHautValeur));
            }
        }

        public bool IsSeuilHaut
        {
            get { return SeuilHaut.Any(); }
        }

        public bool IsSeuilHautValeur
        {
            // Short-circuit on IsSeuilHaut protects First() when SeuilHaut is empty.
            get { return IsSeuilHaut && SeuilHaut.First().IsSeuilValeur; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderSeuilHaut
        {
            get { return nommableFiltre; }
            private set
            {
                nommableFiltre = value;
                OnPropertyChanged(nameof(LibelleExpanderSeuilHaut));
            }
        }

        public MyObservableChampReportCollection ListeChampsListeDeroulante
        {
            get { return collectionChampsFiltre; }
            private set { collectionChampsFiltre = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsListeDeroulante
        {
            get { return nommableFiltreGroupe; }
            private set { nommableFiltreGroupe = value; }
        }

        public ProprieteListeDeroulanteVM ProprieteListeDeroulanteVM
        {
            get { return proprieteListeDeroulante; }
        }

        public bool IsInvite
        {
            get { return SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Invite; }
        }

        public MyObservableChampReportCollection ListeChampsInvite
        {
            get { return collectionChampsListeDeroulante; }
            private set { collectionChampsListeDeroulante = value; }
        }

        public MyKernel.RUI.VueModele.NommableTraduisibleSimpleVM LibelleExpanderChampsInvite
        {
            get { return nommableListeDeroulante; }
            private set { nommableListeDeroulante = value; }
        }

        public bool IsWaterfall
        {
            get { return SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Waterfall; }
        }

        public bool IsTableauCroisedOuWaterfall
        {
            // IsTableauCroised is defined outside this part of the class; this property only ORs
            // it with the Waterfall check.
            get { return IsTableauCroised || IsWaterfall; }
        }

        public MyObservableChampReportCollection ListeChampsRuptures
        {
            get { return collectionChampsListeDeroulanteTri; }
            private set { collectionChampsListeDeroulanteTri = value; }
        }

        public bool IsRuptureEnabled
        {
            // Breaks are disabled when the helper classifies the type as drop-down or prompt, and
            // also for Waterfall.
            get { return !MyBuilder.RUI.VueModele.Helper.TypeReportVMHelper.IsDeroulanteOuInvite(SelectedTypeReportVM) && !IsWaterfall; }
        }

        public FiltreGestionBuilderDC FiltreWhereBuilder
        {
            get { return filtreGestionPrincipal; }
        }

        public FiltreGestionBuilderDC FiltreHavingBuilder
        {
            get { return filtreGestionSecondaire; }
        }

        public ObservableCollection<SuperTypeReportVM> TypesReport
        {
            get { return typesReportListe; }
        }

        internal MyKernel.RUI.VueModele.SelecteurUnique<TypeReportVM> GetSelecteurTypeReport()
        {
            return selecteurTypeReport;
        }

        public virtual MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM SelectedTypeReportVM
        {
            // Recomputed from ObjetBinded on every read rather than cached, so it always reflects
            // whatever type the bound object currently holds. It is virtual, so a subclass can
            // supply the type another way.
            get { return ObjetBinded.GetTypeReportVM(); }
        }

        public string NomSelectedTypeReportVM
        {
            get
            {
                // Returns null when the selector has no selected item, instead of failing on the
                // dereference.
                TypeReportVM typeReport = GetSelecteurTypeReport().SelectedItem;
                return typeReport == null ? null : typeReport.GetSuperTypeReport().Nom;
            }
        }

        private void OnTypeReportSelectionChanged(object sender, MyKernel.RUI.VueModele.SelectionEventArgs e)
        {
            // Elements that are not TypeReportVM are ignored.
            TypeReportVM typeReport = e.Element as TypeReportVM;
            if (typeReport != null)
            {
                // The image refresh runs for every selection event on a type, both additions and
                // removals, before any type change is considered.
                typeReport.GetSuperTypeReport().NotifyImageChanged();

                // A type change happens only when all three conditions hold. The event must not
                // come from UpdateSelectedTypeReport, it must be an addition to the selection, and
                // the type must differ from the current one, so re-picking the active type does
                // nothing.
                if (!isSelectionInitiale && e.IsAjoutSelection && typeReport.Valeur != SelectedTypeReportVM)
                {
                    ChangerTypeReport(typeReport.Valeur);
                }
            }
        }

        /// <summary>
        /// Maps a report type to the confirmation step for that family. Both crossed-table variants
        /// share ConfirmChangeToTableauCroise, both listing variants share ConfirmChangeToListing,
        /// and Waterfall uses the generic ConfirmChangeOfReportType. Any other value, for example
        /// Radar or Histogramme, reaches the default case and throws ArgumentOutOfRangeException
        /// unless an override handles it.
        /// </summary>
        public virtual void ChangerTypeReport(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM typeReportVM)
        {
            switch (typeReportVM)
            {
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                    ConfirmChangeToTableauCroise();
                    break;
                    
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Listing:
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                    ConfirmChangeToListing();
                    break;
                    
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Cellule:
                    ConfirmChangeToCellule();
                    break;
                    
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    ConfirmChangeToListeDeroulante();
                    break;
                    
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Invite:
                    ConfirmChangeToInvite();
                    break;
                    
                case MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Waterfall:
                    ConfirmChangeOfReportType();
                    break;
                    
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void UpdateSelectedTypeReport()
        {
            // Raising the flag first keeps OnTypeReportSelectionChanged from treating the
            // programmatic selection below as a user pick and calling ChangerTypeReport again.
            isSelectionInitiale = true;
            // The type is read into a local before the selector changes, so the lookup below uses
            // the type held by ObjetBinded.
            MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM enumTypeReportVM = SelectedTypeReportVM;
            
            // Clears the previous selection so that at most the item found below stays selected.
            GetSelecteurTypeReport().Deselectionner(true);
            // Finds the first group whose Liste contains the type. If no group contains it,
            // nothing ends up selected.
            SuperTypeReportVM superTypeReportVM = TypesReport.FirstOrDefault(t => t.Liste.Any(g => g.Valeur == enumTypeReportVM));
            // First cannot throw here, because the group was chosen by Any with the same
            // predicate.
            if (superTypeReportVM != null) superTypeReportVM.Liste.First(r => r.Valeur == enumTypeReportVM).IsSelected = true;
            
            // Restores normal handling, so later selection events from the user can change the
            // type again.
            isSelectionInitiale = false;
        }

        /// <summary>
        /// The order matters. SetProprietesReport pushes the type settings into ObjetBinded first,
        /// so UpdateSelectedTypeReport, which reads the type back from ObjetBinded, selects the
        /// matching selector item. Only then are items deselected and the dependent notifications
        /// raised.
        /// </summary>
        protected internal virtual void SetTypeReportEtProprietes(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM typeReport)
        {
            SetProprietesReport(typeReport);
            
            UpdateSelectedTypeReport();
            
            DeselectionnerTout(true);
            
            // Notifies properties whose names are held in the cle* fields, so any binding on those
            // names re-reads its value for the new type.
            OnPropertyChanged(cleTypeReportTitre);
            OnPropertyChanged(cleTypeReportDescription);
            OnPropertyChanged(cleListeDeroulanteSeparateur);
            OnPropertyChanged(cleChampNecessaire);
            OnPropertyChanged(cleChampObsolete);
            OnPropertyChanged(cleListeDeroulanteTri);
            OnPropertyChanged(cleListeDeroulanteFiltre);
            OnPropertyChanged(cleMesureDeux);
            OnPropertyChanged(cleMesureCinq);
            OnPropertyChanged(cleMesureSix);
            OnPropertyChanged(cleMesureSept);
            OnPropertyChanged(cleMesureTrois);
            OnPropertyChanged(cleMesureQuatre);
            OnPropertyChanged(cleMesureHuit);
            OnPropertyChanged(cleCelluleDetail);
            OnPropertyChanged(cleListeDeroulanteTitre);
            OnPropertyChanged(cleMesureUn);
            
            // The null-conditional call skips the title refresh when the report has no
            // MultiReportDC.
            MultiReportDC?.RefreshTitreReportAFormuler();
            NotifyProprietesChanged();
            NotifierProprieteGraphique();
            NotifierCanHasGraphique();
            NotifierCanHasGauge();
            // Reassigns each PositionsTcd value to itself. The values stay the same; only the
            // setter's side effects run again, such as any change notification it raises.
            MyCore.FW.Helper.EnumerableHelper.ForEach(ProprieteGenerale.PositionsTcd, vm => vm.Valeur = vm.Valeur);
            RefreshFonctionChamps();
            // A prompt report always switches to the WHERE filter tab. Other types keep whatever
            // tab was selected.
            if (IsInvite) IsFiltreWhereSelected = true;
        }

        protected virtual void SetProprietesReport(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM typeReport)
        {
            MyBuilder.RUI.VueModele.Helper.TypeReportVMHelper.SetProprietesReport(typeReport, ObjetBinded);
        }

        internal void RefreshFonctionChamps()
        {
            // Notifies the three aggregate functions Somme, Compteur and Moyenne, in that order.
            NotifyFonctionChanged(MyBuilder.Engine.MyEnum.EnumFonction.Somme);
            NotifyFonctionChanged(MyBuilder.Engine.MyEnum.EnumFonction.Compteur);
            NotifyFonctionChanged(MyBuilder.Engine.MyEnum.EnumFonction.Moyenne);
        }

        public bool IsFiltreWhereSelected
        {
            // The value is stored in the isAffichageTitre field, and IsFiltreHavingSelected below
            // uses isTypeReportModifie; each setter raises its own change notification.
            get { return isAffichageTitre; }
            set
            {
                isAffichageTitre = value;
                OnPropertyChanged(nameof(IsFiltreWhereSelected));
            }
        }

        public bool IsFiltreHavingSelected
        {
            get { return isTypeReportModifie; }
            set
            {
                isTypeReportModifie = value;
                OnPropertyChanged(nameof(IsFiltreHavingSelected));
            }
        }

        public MyKernel.RUI.VueModele.SelecteurMultiple<GalroVik.RUI.VueModele.Interface.ISelectable> SelecteurChampDestination
        {
            get { return selecteurMultipleDestination; }
        }

        public MyKernel.RUI.VueModele.SelecteurUnique<ChampReportVM> SelecteurChampReport
        {
            get { return selecteurUniqueChampReport; }
        }

        public string Nom
        {
            get { return ObjetBinded.Nom; }
            internal set
            {
                // Writes straight through to ObjetBinded with no local copy, then notifies. Only
                // code in the same assembly can rename.
                ObjetBinded.Nom = value;
                OnPropertyChanged(nameof(Nom));
            }
        }

        public MyKernel.RUI.VueModele.FormuleLightDC TitreFormule
        {
            get { return formuleTitre; }
            private set
            {
                formuleTitre = value;
                OnPropertyChanged(nameof(TitreFormule));
            }
        }

        public bool IsTitreActived
        {
            get 
            {
                // True when three checks all pass. The type must be one of the four listed, or
                // Waterfall on a page, or a chart, ring or point-center type, or a map type. The
                // report must not be a condition center. The view state must be VueChamp or
                // VueReportFinal. Example: Waterfall with IsPage false and no chart or map flag
                // gives false in every view state.
                return (SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.TableauCroise, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Listing, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Invite) ||
                        (IsPage && SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Waterfall) || IsGraphiqueOuSecteurAnneauOuPointCenter || IsTypeCarte) && !IsConditionCenter &&
                       EtatVisualisationBuilder.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumEtatVisualisationBuilder.VueChamp, MyBuilder.RUI.VueModele.MyEnum.EnumEtatVisualisationBuilder.VueReportFinal);
            }
        }

        private void NotifyProprietesChanged()
        {
            // The property name is a string literal, so renaming ModeAffichage requires updating
            // this string by hand.
            OnPropertyChanged("ModeAffichage");
        }

        private bool CanEditMultiReport()
        {
            // The as cast yields null when there is no undo/redo source or its bound object is not
            // a SourceBase, and the type pattern below then fails.
            MyKernel.BI.BI.Classe.SourceBase source = SelectedSourceBaseUndoRedo?.ObjetBinded as MyKernel.BI.BI.Classe.SourceBase;
            // Because && binds tighter than ||, this reads as A || (B && C && D && E). A: the
            // source is a SourceProjetBuilder whose server account edition is Basic; the property
            // pattern also rejects a null Compte. Otherwise the report must be a multi-report with
            // a MultiReportDC and at least one sub-report of type Page.
            return (source is MyBuilder.BI.BI.Classe.SourceProjetBuilder sourceProjetBuilder && sourceProjetBuilder.Serveur != null && sourceProjetBuilder.Serveur.Compte is { Edition: MyIdentity.BI.MyEnum.EnumEditionProduit.Basic}) ||
                   MultiReportDC != null && ObjetBinded != null && ObjetBinded.IsMultiReport &&
                   MultiReportDC.SousReports.Any(r => r.ObjetBinded.TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.Page);
        }

        internal bool IsNomUniqueSousReport(string nomSousReport)
        {
            // Returns false at once for a report that is not a sub-report, without touching
            // MultiReportDC. The report itself is excluded by reference, so its own current name
            // never counts as a clash; a name is unique when no sibling matches it under
            // EnumererByNom.
            return ObjetBinded.IsSousReport && !MultiReportDC.SousReports.Where(r => r != this).EnumererByNom(nomSousReport).Any();
        }

        public bool IsMultiReportOuSousReport
        {
            // Consolidation overrides both cases: a consolidation report gives false even when it
            // is a multi-report or a sub-report.
            get { return (ObjetBinded.IsMultiReport || ObjetBinded.IsSousReport) && !IsConsolidation; }
        }
    }
}
