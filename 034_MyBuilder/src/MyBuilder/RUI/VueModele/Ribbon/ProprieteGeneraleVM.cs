/*
 * View model for a report's general properties in the ribbon. It wraps a ProprieteGenerale and
 * exposes bindable flags: master, detail, generate without data, named zone, pivot table and its
 * position or sheet. Each "UndoRedo" property setter does not write the model itself. It builds a
 * ChangerPropriete action, sometimes with sub-actions, and hands it to the undo manager's
 * AjouterEtDo, which calls back into one of the Apply* methods to reach the plain setters. Those
 * setters write the model, re-run the report's verification rules and raise PropertyChanged for
 * every dependent property. The available sheet lists are rebuilt whenever the spreadsheet
 * elements report a sheet change.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.UndoRedo;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.FW;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Sys = MyTranslation.FW.Traduction;

namespace MyBuilder.RUI.VueModele.Ribbon
{
    public sealed partial class ProprieteGeneraleVM : VueModeleBase<ProprieteGenerale>
    {
        readonly ReportVM _reportVM;
        readonly UndoRedoManager _undoRedoManager;

        readonly SelecteurMultiple<ValeurTexteVM> _selecteurFeuillesDetails;
        /// <summary>
        /// Suppression flag: while true, SelecteurFeuillesDetails_SelectionChanged ignores
        /// selection events. It is raised only around programmatic selection, so restoring a
        /// selection never writes back to the model or forces master mode.
        /// </summary>
        bool _isSelectionReady;

        /// <summary>
        /// Sheets offered for detail output. Each item is bound to _selecteurFeuillesDetails, so
        /// toggling IsSelected feeds the multi-selector.
        /// </summary>
        readonly MyObservableCollectionSimple<ValeurTexteVM> _feuillesDetails;
        /// <summary>
        /// Sheets offered as pivot-table destination. Items are created without a selector, so
        /// selecting one here never touches the detail selection.
        /// </summary>
        readonly MyObservableCollectionSimple<ValeurTexteVM> _feuillesTCD;

        internal ProprieteGeneraleVM(ProprieteGenerale proprieteGenerale, ReportVM reportVM, UndoRedoManager undoRedoManager) : base(proprieteGenerale)
        {
            _reportVM = reportVM;
            _reportVM.BuilderDC.ElementsTableur.ElementsChanged += ElementsTableur_ElementsChanged;

            _undoRedoManager = undoRedoManager;

            _selecteurFeuillesDetails = new SelecteurMultiple<ValeurTexteVM>(string.Empty);
            _selecteurFeuillesDetails.SelectionChanged += SelecteurFeuillesDetails_SelectionChanged;
            // The detail list must exist before the loop below, which marks the sheets already
            // saved in the model as selected.
            _feuillesDetails = new MyObservableCollectionSimple<ValeurTexteVM>(_reportVM.BuilderDC.ElementsTableur.Feuilles.Select(ConvertToValeurTexteVM));
            // Restore the saved selection with the handler suppressed. Otherwise each IsSelected =
            // true would rewrite FeuillesDetail and could switch master mode on through the undo
            // stack during construction.
            _isSelectionReady = true;
            foreach (string feuillesDetail in ObjetBinded.FeuillesDetail)
            {
                // A saved name that matches no current sheet selects nothing and is silently
                // dropped from the UI.
                FeuillesDetails.Where(pFeuilleDetail => pFeuilleDetail.Nom == feuillesDetail).ForEach(pValeurTexte =>
                {
                    pValeurTexte.IsSelected = true;
                });
            }
            _isSelectionReady = false;


            _feuillesTCD = new MyObservableCollectionSimple<ValeurTexteVM>(_reportVM.BuilderDC.ElementsTableur.Feuilles.Select(pNomFeuille => new ValeurTexteVM(pNomFeuille, null)));


            // The label callback picks the listing or non-listing wording from the report type
            // selected at the moment it is called.
            _positionsTcd = new MyObservableNommableValeurTraduisibleCollection<EnumPositionTcd>(EnumPositionTcdHelper.PositionsTcd, GetTexteEmplacementTcd);
        }

        #region FeuillesDetails

        public MyObservableCollectionSimple<ValeurTexteVM> FeuillesDetails => _feuillesDetails;

        public MyObservableCollectionSimple<ValeurTexteVM> FeuillesTCD => _feuillesTCD;

        internal bool GetIsHorodate()
        {
            return ObjetBinded.IsHorodate;
        }

        internal void SetIsHorodate(bool pIsHorodate)
        {
            ObjetBinded.IsHorodate = pIsHorodate;
        }

        internal bool GetIsAutoFit()
        {
            return ObjetBinded.IsAutoFit;
        }

        internal void SetIsAutoFit(bool pValeur)
        {
            ObjetBinded.IsAutoFit = pValeur;
        }

        public bool IsMaitre
        {
            get => ObjetBinded.IsMaitre;
            set
            {
                ObjetBinded.IsMaitre = value;
                OnPropertyChanged(IsMaitrePropertyName);
                // The undo-aware wrapper reads the same value, so both bindings are refreshed
                // together.
                OnPropertyChanged(IsMaitreUndoRedoPropertyName);
            }
        }
        private static readonly string IsMaitrePropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsMaitre);

        public bool IsMaitreUndoRedo
        {
            get => IsMaitre;

            set
            {
                // Captures the current value next to the requested one. AjouterEtDo records the
                // action and applies it through ApplyMaitre, which goes through the IsMaitre
                // setter and its notifications.
                ChangerPropriete<ProprieteGeneraleVM, bool> lDo = new(this, ApplyMaitre, IsMaitre, value, Sys.rs_ReportMaitre);
                _undoRedoManager.AjouterEtDo(lDo);
                // Only when master mode is requested. The opening flag is set asynchronously, so
                // the setter returns before it changes.
                if (value)
                    UnFocusFeuillesDetails();
            }
        }
        private static readonly string IsMaitreUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsMaitreUndoRedo);


        private bool _isFeuillesDetailsOpened;
        public bool IsFeuillesDetailsOpened
        {
            get => _isFeuillesDetailsOpened;
            set
            {
                _isFeuillesDetailsOpened = value;
                OnPropertyChanged(IsFeuillesDetailsOpenedPropertyName);
            }
        }
        private static readonly string IsFeuillesDetailsOpenedPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsFeuillesDetailsOpened);


        /// <summary>
        /// async void, so it runs fire-and-forget. After a 5 ms delay it sets
        /// IsFeuillesDetailsOpened to true on whatever context resumes the await. Nothing awaits or
        /// observes exceptions from it.
        /// </summary>
        private async void UnFocusFeuillesDetails()
        {
            await Task.Delay(5);
            IsFeuillesDetailsOpened = true;
        }

        #endregion

        #region Detail

        /// <summary>
        /// Detail output is offered only when the owning report is not a multi-report.
        /// </summary>
        public bool CanDetail => !_reportVM.ObjetBinded.IsMultiReport;

        public bool IsDetail
        {
            get => ObjetBinded.IsDetail;
            set
            {
                ObjetBinded.IsDetail = value;
                OnPropertyChanged(IsDetailPropertyName);
                OnPropertyChanged(IsDetailUndoRedoPropertyName);
                // ExecuterLabel depends on IsDetail, so its binding must refresh too.
                OnPropertyChanged(ExecuterLabelPropertyName);
            }
        }
        private static readonly string IsDetailPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsDetail);


        public bool IsDetailUndoRedo
        {
            get => IsDetail;
            set
            {
                // One composite undo step. It applies the detail flag, removes every filter from
                // both the WHERE and HAVING groups, and sets generate-without-data to the same
                // value as detail. For example, switching detail on also switches
                // generate-without-data on and empties both filter groups.
                ChangerPropriete<ProprieteGeneraleVM, bool> lDo = new(this, ApplyDetail, IsDetail, value, Sys.rs_ReportDetails);
                lDo.AddSousAction(new SupprimerToutFiltre(_reportVM.FiltreWhereBuilder.FiltreGroupe, _reportVM));
                lDo.AddSousAction(new SupprimerToutFiltre(_reportVM.FiltreHavingBuilder.FiltreGroupe, _reportVM));
                // The label is empty because only the parent action's label (rs_ReportDetails)
                // names this step.
                lDo.AddSousAction(new ChangerPropriete<ProprieteGeneraleVM, bool>(this, ApplyGenererSansDonneesDo, IsGenererSansDonnees(), value, string.Empty));
                _undoRedoManager.AjouterEtDo(lDo);
            }
        }
        private static readonly string IsDetailUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsDetailUndoRedo);
        #endregion

        #region GenerateReportWhitoutData
        private bool IsGenererSansDonnees()
        {
            return ObjetBinded.IsGenererSansDonnees;
        }

        /// <summary>
        /// Shared by the Do and Undo callbacks. It writes the model and refreshes both the checkbox
        /// and the run button label.
        /// </summary>
        private void ApplyGenererSansDonnees(bool pValue)
        {
            ObjetBinded.IsGenererSansDonnees = pValue;
            OnPropertyChanged(IsGenererSansDonneesUndoRedoPropertyName);
            OnPropertyChanged(ExecuterLabelPropertyName);
        }

        public bool IsGenererSansDonneesUndoRedo
        {
            get => IsGenererSansDonnees();
            set => _undoRedoManager.AjouterEtDo(new ChangerPropriete<ProprieteGeneraleVM, bool>(this, ApplyGenererSansDonneesUndo, IsGenererSansDonnees(), value, MyTranslation.FW.Traduction.rs_GenererReportVide));
        }
        private static readonly string IsGenererSansDonneesUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsGenererSansDonneesUndoRedo);
        #endregion

        /// <summary>
        /// The empty-report label is shown when either flag is set. For example, IsDetail true with
        /// IsGenererSansDonnees false still yields rs_GenererReportVide; only both false yields
        /// rs_GenererReport.
        /// </summary>
        public string ExecuterLabel => IsGenererSansDonnees() || IsDetail ? MyTranslation.FW.Traduction.rs_GenererReportVide : MyTranslation.FW.Traduction.rs_GenererReport;
        private static readonly string ExecuterLabelPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.ExecuterLabel);
        #region ZoneReport

        internal bool GetHasZoneReport()
        {
            return ObjetBinded.HasZoneReport;
        }

        internal void SetHasZoneReport(bool pValue)
        {
            ObjetBinded.HasZoneReport = pValue;
            // The zone-name rule depends on whether a zone exists, so it is re-checked on every
            // change. The check is skipped when the report has no such rule.
            _reportVM.RegleNomZone?.Verifier();
            OnPropertyChanged(NomZoneReportUndoRedoPropertyName);
            OnPropertyChanged(IsCreerZoneReportUndoRedoPropertyName);
        }
        public bool IsCreerZoneReportUndoRedo
        {
            get => GetHasZoneReport();
            set
            {
                // Pivot-table report types (ListingTcd, TableauCroiseTcd) require a named zone, so
                // any change is refused with an information prompt and nothing is recorded.
                if (_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.ListingTcd, EnumTypeReportVM.TableauCroiseTcd))
                {
                    Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_NomZoneNecessaireEnTCD);
                    return;
                }

                ChangerPropriete<ProprieteGeneraleVM, bool> lDo = new(this, ApplyHasZoneReportDo, GetHasZoneReport(), value, MyTranslation.FW.Traduction.rs_CreerZoneSurReport);
                _undoRedoManager.AjouterEtDo(lDo);
            }
        }

        private static readonly string IsCreerZoneReportUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.IsCreerZoneReportUndoRedo);

        #endregion

        #region NomZoneReport

        internal string GetNomZoneReport()
        {
            return ObjetBinded.NomZoneReport;
        }

        internal void SetNomZoneReport(string pValue)
        {
            ObjetBinded.NomZoneReport = pValue;
            _reportVM.RegleNomZone?.Verifier();
            OnPropertyChanged(NomZoneReportUndoRedoPropertyName);
        }

        public string NomZoneReportUndoRedo
        {
            get => GetNomZoneReport();
            set
            {
                // The extra true argument is passed to ChangerPropriete alongside the usual owner,
                // callback, old value, new value and label.
                ChangerPropriete<ProprieteGeneraleVM, string> lDo = new(this, ApplyNomZoneReport, GetNomZoneReport(), value, Sys.rs_NomZoneReport, true);
                _undoRedoManager.AjouterEtDo(lDo);
            }
        }
        private static readonly string NomZoneReportUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.NomZoneReportUndoRedo);


        #endregion

        #region Tcd

        internal bool GetIsTcd()
        {
            return ObjetBinded.IsTcd;
        }

        internal void SetIsTcd(bool pValue)
        {
            // Field and zone conversion runs only on an actual change. The code after this block
            // always runs, even when the flag is already at pValue.
            if (ObjetBinded.IsTcd != pValue)
            {
                if (pValue)
                {
                    // Entering pivot mode: cross-table attributes are cleared, and a zone is
                    // forced on because a pivot table needs a named range.
                    _reportVM.TableauCroiseVM?.ClearTousAttributs();  
                    SetHasZoneReport(true);  //Pour être sur que le tableau soit nommé
                    // Passes rs_Tableau to the report's zone-name test; turning pivot mode off
                    // below removes the zone only when its name starts with this same text.
                    _reportVM.TesterNomZone(Sys.rs_Tableau);
                    _reportVM.ListeChampsSegments.Clear();
                    // Every break field becomes a segment with Fonction = Segment. For example,
                    // ruptures [A, B] end as segments [A, B] and an empty ruptures list.
                    foreach (ChampReportVM lChampRupture in _reportVM.ListeChampsRuptures)
                    {
                        lChampRupture.Fonction = EnumFonction.Segment;
                        _reportVM.ListeChampsSegments.Add(lChampRupture);
                    }
                    // The report rules are verified while the fields are still in both lists.
                    _reportVM.GetReportRules()?.Verifier();

                    // Cleared only after the loop, because it is the collection being enumerated.
                    _reportVM.ListeChampsRuptures.Clear();
                }
                else
                {
                    _reportVM.ListeChampsRuptures.Clear();
                    foreach (ChampReportVM lChampSegment in _reportVM.ListeChampsSegments)
                    {
                        // Leaving pivot mode: segments return to break fields with Fonction =
                        // GroupeA, the reverse of the branch above.
                        lChampSegment.Fonction = EnumFonction.GroupeA;
                        _reportVM.ListeChampsRuptures.Add(lChampSegment);
                    }
                    // A zone whose name starts with rs_Tableau, compared case-insensitively, is
                    // turned off. Zones with any other name keep their zone flag.
                    if (_reportVM.ProprieteGenerale.GetNomZoneReport().StartsWith(MyTranslation.FW.Traduction.rs_Tableau, System.StringComparison.OrdinalIgnoreCase))
                        SetHasZoneReport(false);
                    _reportVM.GetReportRules()?.Verifier();
                    _reportVM.ListeChampsSegments.Clear();
                }
            }

            ObjetBinded.IsTcd = pValue;
            OnPropertyChanged(HasTcdUndoRedoPropertyName);
            // The report-type choices are rebuilt from the super types valid for the new pivot
            // state.
            _reportVM.TypesReport.Clear();
            _reportVM.TypesReport.AddRange(_reportVM.GetSuperTypesReport(pValue).Select(CreateSuperTypeReportVM));
            var lSelectedTypeReportVM = _reportVM.SelectedTypeReportVM;
            // Maps the selected type to its pivot or non-pivot twin. For example, Listing with
            // pValue true becomes ListingTcd, and TableauCroiseTcd with pValue false becomes
            // TableauCroise. Any other type is kept as is.
            if (_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroiseTcd, EnumTypeReportVM.TableauCroise))
                lSelectedTypeReportVM = pValue ? EnumTypeReportVM.TableauCroiseTcd : EnumTypeReportVM.TableauCroise;
            else if (_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.ListingTcd, EnumTypeReportVM.Listing))
                lSelectedTypeReportVM = pValue ? EnumTypeReportVM.ListingTcd : EnumTypeReportVM.Listing;
            // Applied after the type list is rebuilt, then graph and gauge availability and the
            // pivot rules are refreshed for the new type.
            _reportVM.SetTypeReportEtProprietes(lSelectedTypeReportVM);
            _reportVM.NotifierCanHasGraphique();
            _reportVM.NotifierCanHasGauge();
            _reportVM.GetReportPiRules().Verifier();
        }

        public bool HasTcdUndoRedo
        {
            get => GetIsTcd();
            set => _reportVM.UndoRedoManager.AjouterEtDo(CreateTcdDo(value));
        }

        /// <summary>
        /// Builds a composite so one undo step covers everything. When enabling on a plain Listing,
        /// showing listing labels is forced true first, then the pivot flag is applied with a task
        /// label naming the position. Disabling records a single step labelled rs_PasDeTcd.
        /// </summary>
        private UndoRedoComposite CreateTcdDo(bool pValue)
        {
            List<UndoRedoBase> lStack = [];
            if (pValue)
            {
                if (_reportVM.SelectedTypeReportVM == EnumTypeReportVM.Listing)
                    lStack.Add(new ChangerPropriete<ProprieteListingVM, bool>(_reportVM.ProprieteListing, ApplyAfficheLibelleListing, _reportVM.ProprieteListing.GetIsAfficheLibelleListing(), true, string.Empty));

                lStack.Add(new ChangerPropriete<ProprieteGeneraleVM, bool>(this, ApplyHasTcdDo, GetIsTcd(), true, GetEmplacementTcdLibelleTache(PositionTcd)));
            }
            else
                lStack.Add(new ChangerPropriete<ProprieteGeneraleVM, bool>(this, ApplyHasTcdUndo, GetIsTcd(), false, MyTranslation.FW.Traduction.rs_PasDeTcd));

            return new UndoRedoComposite(lStack);
        }

        private string GetEmplacementTcdLibelleTache(EnumPositionTcd pPositionTcd)
        {
            // Fills rs_TCD_X with the position label. The listing wording is used when the
            // selected type is Listing or ListingTcd.
            return string.Format(MyTranslation.FW.Traduction.rs_TCD_X, pPositionTcd.GetLibelle(_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd)));
        }

        private SuperTypeReportVM CreateSuperTypeReportVM(EnumSuperTypeReportVM pSuperTypeReport)
        {
            return new SuperTypeReportVM(pSuperTypeReport, _reportVM.GetSelecteurTypeReport());
        }

        private static readonly string HasTcdUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.HasTcdUndoRedo);

        #endregion

        #region PositionTcd
        public MyObservableNommableValeurTraduisibleCollection<EnumPositionTcd> PositionsTcd
        {
            get => _positionsTcd;
            set
            {
                _positionsTcd = value;
                OnPropertyChanged(PositionsTcdPropertyName);
            }
        }
        private static readonly string PositionsTcdPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.PositionsTcd);
        private MyObservableNommableValeurTraduisibleCollection<EnumPositionTcd> _positionsTcd;

        public EnumPositionTcd PositionTcd
        {
            get => ObjetBinded.PositionTcd;
            set
            {
                ObjetBinded.PositionTcd = value;
                // Any position other than AutreFeuille cannot have a destination sheet, so it is
                // cleared directly here, outside the undo stack.
                if (value != EnumPositionTcd.AutreFeuille)
                    SetFeuillePositionTcd(string.Empty);

                OnPropertyChanged(PositionTcdPropertyName);
                OnPropertyChanged(SelectedTcdUndoRedoPropertyName);
                OnPropertyChanged(SelectedFeuilleTcdUndoRedoPropertyName);
                OnPropertyChanged(HasTcdUndoRedoPropertyName);
            }
        }
        private static readonly string PositionTcdPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.PositionTcd);

        public NommableValeurTraduisibleVM<EnumPositionTcd> SelectedTcdUndoRedo
        {
            // Returns null when no item of PositionsTcd carries the current position.
            get => PositionsTcd.FirstOrDefault(pPositionTcdEnumVM => pPositionTcdEnumVM.Valeur == PositionTcd);
            set
            {
                // Null selections are ignored and nothing is recorded.
                if (value is null)
                    return;

                ChangerPropriete<ProprieteGeneraleVM, EnumPositionTcd> lDo = new(this, ApplyPositionTcd, PositionTcd, value.Valeur, GetEmplacementTcdLibelleTache(value.Valeur));

                // The position step carries a sheet sub-action. Non-AutreFeuille positions get an
                // empty sheet, with the current sheet name captured beside it. AutreFeuille gets
                // the first pivot sheet, or null when the workbook lists none.
                if (value.Valeur != EnumPositionTcd.AutreFeuille)
                {
                    ChangerPropriete<ProprieteGeneraleVM, string> lDo2 = new(this, ApplyViderFeuillePositionTcd, GetFeuillePositionTcd(), string.Empty, string.Empty);
                    lDo.AddSousAction(lDo2);
                }
                else
                {
                    ChangerPropriete<ProprieteGeneraleVM, string> lDo3 = new(this, ApplyFeuillePositionTcd, GetFeuillePositionTcd(), FeuillesTCD.FirstOrDefault()?.Nom, string.Empty);
                    lDo.AddSousAction(lDo3);
                }

                _reportVM.UndoRedoManager.AjouterEtDo(lDo);
            }
        }

        private static readonly string SelectedTcdUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.SelectedTcdUndoRedo);


        #endregion

        #region FeuillePositionTcd
        internal string GetFeuillePositionTcd()
        {
            return ObjetBinded.FeuillePositionTcd;
        }

        internal void SetFeuillePositionTcd(string pValue)
        {
            ObjetBinded.FeuillePositionTcd = pValue;
            OnPropertyChanged(SelectedTcdUndoRedoPropertyName);
            OnPropertyChanged(SelectedFeuilleTcdUndoRedoPropertyName);
            OnPropertyChanged(HasTcdUndoRedoPropertyName);
        }

        public ValeurTexteVM SelectedFeuilleTcdUndoRedo
        {
            // Matched by name. Returns null when the stored sheet is empty or no longer listed.
            get => FeuillesTCD.FirstOrDefault(pFeuille => pFeuille.Nom == GetFeuillePositionTcd());
            set
            {
                // Null items and items with an empty name are ignored.
                if (!string.IsNullOrEmpty(value?.Nom))
                {
                    // The task label adds the sheet to the position label. For example, a sheet
                    // named Synthese gives the position label followed by " : Synthese".
                    ChangerPropriete<ProprieteGeneraleVM, string> lDo = new(this, ApplyFeuillePositionTcd, GetFeuillePositionTcd(), value.Nom, GetEmplacementTcdLibelleTache(PositionTcd) + " : " + value.Nom);
                    _reportVM.UndoRedoManager.AjouterEtDo(lDo);
                }
            }
        }

        private static readonly string SelectedFeuilleTcdUndoRedoPropertyName = ReflexionHelper<ProprieteGeneraleVM>.GetNomMembreAvecAjout(c => c.SelectedFeuilleTcdUndoRedo);


        #endregion

        private void ElementsTableur_ElementsChanged(object? pSender, ElementsTableurEventArgs pE)
        {
            // Acts only when the set of sheets changed; other spreadsheet element changes are
            // ignored.
            if (pE.IsFeuillesChanged)
            {
                // Names are captured before deselecting, because the items are about to be
                // replaced by new ones.
                var lSelectedItem = _selecteurFeuillesDetails.SelectedItems.Select(pFeuilleVM => pFeuilleVM.Nom).ToList();
                // The suppression flag is not raised here or while reselecting below, so any
                // SelectionChanged these steps raise reaches the handler.
                _selecteurFeuillesDetails.Deselectionner(true);

                var lFeuilles = _reportVM.BuilderDC.ElementsTableur.Feuilles.ToList();

                //Détails
                FeuillesDetails.Clear();
                FeuillesDetails.AddRange(lFeuilles.Select(ConvertToValeurTexteVM));
                foreach (var lValeurTexte in FeuillesDetails)
                {
                    // Reselects by name only. Sheets that were removed stay out of the new
                    // selection.
                    if (lSelectedItem.Contains(lValeurTexte.Nom))
                        lValeurTexte.IsSelected = true;
                }

                //TCD
                FeuillesTCD.Clear();
                FeuillesTCD.AddRange(lFeuilles.Select(pNomFeuille => new ValeurTexteVM(pNomFeuille, null)));
                // Keeps the stored pivot sheet only if it still exists. For example, a stored
                // sheet that was deleted resolves to no match, and its null name is written back
                // to the model.
                SetFeuillePositionTcd(FeuillesTCD.GetByNomOrDefault(GetFeuillePositionTcd())?.Nom);
                OnPropertyChanged(SelectedFeuilleTcdUndoRedoPropertyName);
                // The pivot rules are re-checked only for the two pivot report types.
                if (_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroiseTcd, EnumTypeReportVM.ListingTcd))
                    _reportVM.GetReportPiRules().Verifier();
            }
        }

        private void SelecteurFeuillesDetails_SelectionChanged(object? pSender, SelectionEventArgs pE)
        {
            if (!_isSelectionReady)
            {
                // Each user-driven change replaces the model's list with the currently selected
                // names, in selector order.
                ObjetBinded.FeuillesDetail = _selecteurFeuillesDetails.SelectedItems.Select(pFeuilleVM => pFeuilleVM.Nom).ToList();
                // Choosing at least one detail sheet switches master mode on through the undoable
                // setter, which records its own undo step. An empty selection leaves master mode
                // unchanged.
                if (_selecteurFeuillesDetails.SelectedItems.Any())
                {
                    if (!IsMaitreUndoRedo)
                        IsMaitreUndoRedo = true;
                }
            }
        }

        /// <summary>
        /// Re-applies the model's detail sheets to the checkboxes with the handler suppressed, so
        /// neither the model nor master mode is written back.
        /// </summary>
        internal void RefreshFeuillesDetailsSelection()
        {
            _isSelectionReady = true;
            foreach (ValeurTexteVM lFeuille in FeuillesDetails)
                lFeuille.IsSelected = ObjetBinded.FeuillesDetail.Contains(lFeuille.Nom);
            _isSelectionReady = false;
            OnPropertyChanged(SelectedFeuilleTcdUndoRedoPropertyName);
        }

        /// <summary>
        /// Items built here join _selecteurFeuillesDetails; FeuillesTCD items are built with a null
        /// selector instead.
        /// </summary>
        private ValeurTexteVM ConvertToValeurTexteVM(string pNomFeuille)
        {
            return new ValeurTexteVM(pNomFeuille, _selecteurFeuillesDetails);
        }

        private string GetTexteEmplacementTcd(EnumPositionTcd pEnum)
        {
            return pEnum.GetLibelle(_reportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd));
        }
        #region Actions Do
        /// <summary>
        /// The Apply* methods match the ChangerPropriete callback signature of owner and value.
        /// They ignore the owner argument and act on this instance or its report.
        /// </summary>
        private void ApplyMaitre(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            IsMaitre = pValue;
        }

        private void ApplyDetail(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            IsDetail = pValue;
        }

        private void ApplyGenererSansDonneesDo(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            ApplyGenererSansDonnees(pValue);
        }

        private void ApplyGenererSansDonneesUndo(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            ApplyGenererSansDonnees(pValue);
        }

        private void ApplyHasZoneReportDo(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            SetHasZoneReport(pValue);
        }

        /// <summary>
        /// Ignores the owner argument and goes through _reportVM.ProprieteListing, the same object
        /// CreateTcdDo hands to the action.
        /// </summary>
        private void ApplyAfficheLibelleListing(ProprieteListingVM pPropriete, bool pValue)
        {
            _reportVM.ProprieteListing.SetIsAfficheLibelleListing(pValue);
        }

        /// <summary>
        /// After the pivot switch the required-fields rule is re-checked; the undo callback below
        /// does the same.
        /// </summary>
        private void ApplyHasTcdDo(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            SetIsTcd(pValue);
            _reportVM.RegleChampsNecessaires.Verifier();
        }

        private void ApplyHasTcdUndo(ProprieteGeneraleVM pPropriete, bool pValue)
        {
            SetIsTcd(pValue);
            _reportVM.RegleChampsNecessaires.Verifier();
        }

        private void ApplyNomZoneReport(ProprieteGeneraleVM pPropriete, string pValue)
        {
            SetNomZoneReport(pValue);
        }

        private void ApplyPositionTcd(ProprieteGeneraleVM pPropriete, EnumPositionTcd pValue)
        {
            PositionTcd = pValue;
        }

        /// <summary>
        /// Same effect as ApplyFeuillePositionTcd. Both are kept as separate callbacks for the
        /// clearing and assigning actions.
        /// </summary>
        private void ApplyViderFeuillePositionTcd(ProprieteGeneraleVM pPropriete, string pValue)
        {
            SetFeuillePositionTcd(pValue);
        }

        private void ApplyFeuillePositionTcd(ProprieteGeneraleVM pPropriete, string pValue)
        {
            SetFeuillePositionTcd(pValue);
        }
        #endregion
    }
}
