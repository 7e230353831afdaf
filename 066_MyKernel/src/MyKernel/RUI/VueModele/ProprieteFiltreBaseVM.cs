using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Base view model for editing one filter condition. A filter built as aggregated is a HAVING
    /// filter, and any other is a WHERE filter. It keeps the formula text, the header label and the
    /// header value in sync with the chosen field, operator, aggregation and values. Each text can
    /// be generated ("dynamique") or typed by the user.
    /// </summary>
    public abstract class ProprieteFiltreBaseVM : ProprieteVueModeleDCBase<FiltreVM>, IFormuleModifierDC
    {
        /// <summary>
        /// True only while OnContentRendered runs. While it is set, a field selection skips the
        /// confirmation prompt and does not clear the entered values.
        /// </summary>
        private bool _ContentRendered;
        protected readonly ManagerProjetClient _Manager;
        /// <summary>
        /// False while InitialiserAgregation fills the aggregation, so that setting
        /// AgregationNommable there does not recompute the formula.
        /// </summary>
        private bool _IsAgregationSelectionModifiable;
        private RegleBase? _RegleIChampFiltreElement;
        private string? _IdChampSelected;
        private string? _IdOwnerChampSelected;
        private int _IndexFiltre;
        protected readonly PreferenceBase? _Preference;
        protected readonly FiltreGroupeVM _FiltreParent;
        private readonly bool _IsFiltreWhere;
        private IElementBringIntoView? _ElementIntoView;
        private bool _IsToujoursAppliqued;
        private bool _IsAfficher;
        private FiltreChampBaseVM? _RegleFiltreChamp;
        private FiltreValeurVM? _RegleFiltreValeur;
        private FiltreZoneVM? _FiltreZone;
        private FiltreAttributVM? _RegleFiltreAttribut;
        private bool _IsFormuleDynamique;
        private string? _TexteFormuleTelbeZa;
        private EnumLangue _Langue;
        private bool _IsEnteteLibelleDynamique;
        private string? _EnteteLibelle;
        private bool _IsEnteteValeurDynamique;
        private string? _EnteteValeur;
        private EnumOperateur _SelectedOperateur;
        /// <summary>
        /// Filter type in use before a no-value operator forced SansParametre. It is restored
        /// when a value operator is chosen again.
        /// </summary>
        private EnumFiltre _TypeFiltreVerification;
        private NommableValeurTraduisibleVM<EnumAgregation>? _AgregationNommable;
        private ICommand? _CommandAjouter;
        private ICommand? _CommandAfficherRequeteSQL;
        private ICommand? _CommandReinitialiser;
        private ICommand? _CommandReinitialiserHeader;

        protected ProprieteFiltreBaseVM(PreferenceBase? preference, FiltreVM filtre, FiltreGroupeVM filtreParent, int index, bool isFiltreAggrege, bool isCreationFiltre, UndoRedoManager undoRedoManager, ContainerGenerateurIdentifiantChamp generateurIdentifiant, Projet? projet, WorkerManager? workerManager, ManagerProjetClient manager, SourceProjetClient? source, Action updateNbreFiltres, EnumTypeExecution typeExecution, bool isAjouterDansUndoRedoManager = true, Action<FiltreBase, EnumActionDeMiseAJour>? updateImpactEtDependance = null)
            : base(filtre, isCreationFiltre, undoRedoManager, isAjouterDansUndoRedoManager)
        {
            _FiltreParent = filtreParent;
            _IndexFiltre = index;
            _GenerateurIdentifiant = generateurIdentifiant;
            // An aggregated filter is a HAVING filter and any other is a WHERE filter. This flag
            // drives the aggregation list and the value prompt.
            _IsFiltreWhere = !isFiltreAggrege;
            _Manager = manager;
            _Preference = preference;
            _WorkerManager = workerManager;
            _Source = source;
            _UpdateNbreFiltres = updateNbreFiltres;
            _TypeExecution = typeExecution;
            _UpdateImpactEtDependance = updateImpactEtDependance;
            // The single-selection field picker. Each change of selection goes through
            // OnSelectionChampChanged.
            _SelecteurFiltreChamp = new SelecteurUnique<ISelectable>(string.Empty);
            _SelecteurFiltreChamp.SelectionChanged += OnSelectionChampChanged;
            Operateurs = new MyObservableNommableValeurCollection<EnumOperateur>(OperateurVMHelper.GetOperateursFiltre(), l_Operateur => l_Operateur.GetLibelle(false, false), null);
            _Projet = projet;
        }

        public bool IsFiltreWhere => _IsFiltreWhere;
        public bool IsFiltreHaving => !_IsFiltreWhere;

        public IElementBringIntoView? ElementIntoView
        {
            get { return _ElementIntoView; }
            private set { _ElementIntoView = value; OnPropertyChanged(nameof(ElementIntoView)); }
        }
        public MyObservableNommableValeurCollection<EnumOperateur> Operateurs { get; }

        public bool IsToujoursAppliqued
        {
            get { return _IsToujoursAppliqued; }
            set { _IsToujoursAppliqued = value; OnPropertyChanged(nameof(IsToujoursAppliqued)); }
        }

        public bool IsAfficher
        {
            get { return _IsAfficher; }
            set { _IsAfficher = value; OnPropertyChanged(nameof(IsAfficher)); }
        }
        public FiltreChampBaseVM FiltreChamp
        {
            get { return _RegleFiltreChamp; }
            private set { _RegleFiltreChamp = value; OnPropertyChanged(nameof(FiltreChamp)); }
        }

        public FiltreValeurVM FiltreValeur
        {
            get { return _RegleFiltreValeur; }
            private set { _RegleFiltreValeur = value; OnPropertyChanged(nameof(FiltreValeur)); }
        }

        public FiltreZoneVM FiltreZone
        {
            get { return _FiltreZone; }
            private set
            {
                _FiltreZone = value;OnPropertyChanged(nameof(FiltreZone));OnPropertyChanged(nameof(HasFiltreZone));
            }
        }
        public bool HasFiltreZone => FiltreZone != null;
        public FiltreAttributVM FiltreAttribut
        {
            get { return _RegleFiltreAttribut; }
            private set
            {
                _RegleFiltreAttribut = value;OnPropertyChanged(nameof(FiltreAttribut));OnPropertyChanged(nameof(HasFiltreAttribut));
            }
        }
        public bool HasFiltreAttribut => FiltreAttribut != null;
        public bool IsFormuleDynamique
        {
            get
            {
                return _IsFormuleDynamique;
            }
            private set
            {
                _IsFormuleDynamique = value;
                OnPropertyChanged(nameof(IsFormuleDynamique));
                VerifierRegles();
            }
        }

        public string Formule
        {
            get
            {
                return _TexteFormuleTelbeZa;
            }
            set
            {
                if (value == _TexteFormuleTelbeZa)
                {
                    return;
                }

                // Input is trimmed before it is stored and compared. Null stays null and then
                // counts as dynamic.
                value = value?.Trim();

                _TexteFormuleTelbeZa = value;

                if (!string.IsNullOrEmpty(value))
                {
                    string? l_TexteCalcule = string.Empty;

                    try
                    {
                        // CreerFiltreBase also records an undo/redo step for the cloned filter
                        // through UndoRedoManager.Do.
                        Filtre l_NewFiltre = CreerFiltreBase();

                        // The formula text on the clone is cleared so that the generator rebuilds
                        // it from the field, operator and values alone.
                        l_NewFiltre.TexteFormuleTelbeZa.SetTexte(string.Empty, l_NewFiltre.TexteFormuleTelbeZa.Langue, l_NewFiltre.Owner);

                        GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(l_NewFiltre, false);

                        l_TexteCalcule = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(l_NewFiltre.TexteFormuleTelbeZa, _GenerateurIdentifiant, EnumSensTraductionChamp.IdentifiantVersNom, _Projet);
                    }
                    catch (Exception)
                    {
                        //Formule invalide
                    }
                    finally
                    {
                        // The formula stays dynamic only if the typed text equals the text
                        // generated from the current settings, after trimming. If generation
                        // throws, l_TexteCalcule stays empty, so any non-empty text counts as
                        // user-edited.
                        IsFormuleDynamique = (value == l_TexteCalcule.Trim());
                    }
                }
                else
                {
                    // An empty formula always reverts to generated mode.
                    IsFormuleDynamique = true;
                }

                VerifierRegles();

                OnPropertyChanged(nameof(Formule));

                CapsulePropertyChanged();
            }
        }

        public int PositionSelectionInitiale => 0;


        public string? GetTexteFormule()
        {
            return _TexteFormuleTelbeZa;
        }

        public event EventHandler? OnFormuleChanged;
        private void CapsulePropertyChanged()
        {
            OnFormuleChanged?.Invoke(this, null);
        }

        public event EventHandler<InsertionDansFormuleEventArgs>? InsertionDansFormule;

        public event EventHandler<EventArgs<string?>>? MajFormuleRequested;

        private void Capsule_FormuleModifiee()
        {
            MajFormuleRequested?.Invoke(this, FabriqueEventArgs.Fabriquer(Formule));
        }

        public EnumLangue Langue
        {
            get { return _Langue; }
            private set { _Langue = value; OnPropertyChanged(nameof(Langue)); }
        }

        public bool IsEnteteLibelleDynamique
        {
            set { _IsEnteteLibelleDynamique = value; VerifierRegles(); }
            internal get { return _IsEnteteLibelleDynamique; }
        }

        public string? Libelle
        {
            get
            {
                return _EnteteLibelle;
            }
            set
            {
                // CalculLibelle returns the stored label unless the header is dynamic. The flag is
                // therefore switched on for a moment to get the generated text, and it stays on
                // only if the new value matches that text after trimming.
                if (!IsEnteteLibelleDynamique)
                {
                    IsEnteteLibelleDynamique = true;
                    // The value is trimmed without a null check, so a null label throws here when
                    // the header is not dynamic.
                    if (value.Trim() != CalculLibelle().Trim())
                    {
                        IsEnteteLibelleDynamique = false;
                    }
                }
                _EnteteLibelle = value;
                _RegleIChampFiltreElement?.Verifier();
                OnPropertyChanged(nameof(Libelle));
            }
        }

        public bool IsEnteteValeurDynamique
        {
            set { _IsEnteteValeurDynamique = value; VerifierRegles(); }
            internal get { return _IsEnteteValeurDynamique; }
        }

        public string? ValeurAffichage
        {
            get
            {
                return _EnteteValeur;
            }
            set
            {
                // Same temporary switch as for Libelle: the value stays dynamic only if it equals
                // the generated display value.
                if (!IsEnteteValeurDynamique)
                {
                    IsEnteteValeurDynamique = true;
                    if (value.Trim() != CalculValeurAffichage().Trim())
                    {
                        IsEnteteValeurDynamique = false;
                    }
                }
                _EnteteValeur = value;
                _RegleIChampFiltreElement?.Verifier();
                OnPropertyChanged(nameof(ValeurAffichage));
            }
        }

        public EnumOperateur SelectedOperateur
        {
            get
            {
                return _SelectedOperateur;
            }
            set
            {
                SelectedOperateurChanged(value);
            }
        }

        protected virtual void SelectedOperateurChanged(EnumOperateur operateurChoisi)
        {
            _SelectedOperateur = operateurChoisi;
            OnPropertyChanged(nameof(SelectedOperateur));
            // Operators without a value, such as the ones reported by IsOperateurSansValeur, can
            // only be expressed as a boolean formula. The current type is saved so that it can be
            // restored later.
            if (operateurChoisi.IsOperateurSansValeur() && SelectedTypeFiltre != EnumFiltre.SansParametre)
            {
                _TypeFiltreVerification = SelectedTypeFiltre;
                SelectedTypeFiltre = EnumFiltre.SansParametre;
            }
            else if (SelectedTypeFiltre == EnumFiltre.SansParametre)
            {
                SelectedTypeFiltre = _TypeFiltreVerification;
            }
            FiltreValeur?.MettreAJourValeurs2();
            // Attributes are emptied whenever the new operator does not take two values.
            if (HasFiltreAttribut && !operateurChoisi.IsOperateur2Valeurs())
            {
                FiltreAttribut.ViderAttributs();
            }
            CalculerFormule();
        }

        public bool IsOperateur2Operandes => SelectedOperateur.IsOperateur2Valeurs();

        public bool IsOperateurPlusieursValeurs => SelectedOperateur.IsIn(EnumOperateur.EgalA, EnumOperateur.DifferentDe);

        public NommableValeurVM<EnumOperateur> SelectedNommableOperateur
        {
            get
            {
                // This throws if the selected operator is not in the list built in the
                // constructor.
                return Operateurs.First(l_Operateur => l_Operateur.Valeur == SelectedOperateur);
            }
            set
            {
                SelectedOperateur = value.Valeur;
                OnPropertyChanged(nameof(SelectedNommableOperateur));
            }
        }

        protected static readonly string _SelectedTypeFiltreName = ReflexionHelper<ProprieteFiltreBaseVM>.GetNomMembreAvecAjout(_ => _.SelectedTypeFiltre);
        protected EnumFiltre _SelectedTypeFiltre;
        public virtual EnumFiltre SelectedTypeFiltre
        {
            get
            {
                return _SelectedTypeFiltre;
            }
            set
            {
                _SelectedTypeFiltre = value;
                VerifierRegles();
                CalculerFormule();
                OnPropertyChanged(_SelectedTypeFiltreName);
            }
        }

        public ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles { get; private set; }

        public bool IsShowAgregationPossible => IsFiltreHaving && SelectedChamp is not null;

        public NommableValeurTraduisibleVM<EnumAgregation>? AgregationNommable
        {
            get
            {
                return _AgregationNommable;
            }
            set
            {
                _AgregationNommable = value;
                OnPropertyChanged(nameof(AgregationNommable));
                FiltreValeur?.NotifierAffichageDateHeure();
                // The formula is recomputed only on user changes. During InitialiserAgregation
                // this flag is false.
                if (_IsAgregationSelectionModifiable)
                {
                    CalculerFormule();
                }
            }
        }

        public bool IsTabControlVisible => !SelectedOperateur.IsOperateurSansValeur();

        public ICommand AjouterCommand
        {
            get
            {
                return _CommandAjouter ??= new DelegateCommand(AjouterExecute, OkCanExecute);
            }
        }

        /// <summary>
        /// After the filter is applied, the screen switches to creation mode and moves the
        /// insertion index by one. The next Ajouter then creates a new filter placed after the one
        /// just added.
        /// </summary>
        protected virtual void AjouterExecute()
        {
            Appliquer();
            _IsModeCreation = true;
            _IndexFiltre++;
            FiltreValeur?.LibererRequeteur();
        }

        public ICommand AfficherRequeteSQL
        {
            get
            {
                return _CommandAfficherRequeteSQL ??= new DelegateCommand(AfficherRequeteSQLCommandeExecute, AfficherRequeteSQLCommandeCanExecute);
            }
        }

        private bool AfficherRequeteSQLCommandeCanExecute()
        {
            // The SQL view is not offered when the filter belongs to a ModeleConso.
            if (_Element.ObjetBinded.Owner is ModeleConso)
            {
                return false;
            }
            return true;
        }

        private void AfficherRequeteSQLCommandeExecute()
        {
            RetourAvecErreur<string> l_RecuperationRequete = FiltreValeur!.CalculerValeurFormule();

            // A cancelled calculation closes silently. Only a real failure shows an error.
            if (l_RecuperationRequete.IsAnnuled)
            {
                return;
            }

            if (!l_RecuperationRequete.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(l_RecuperationRequete, string.Empty);
                return;
            }

            FormVoirRequeteSQL l_VoirRequete = new(l_RecuperationRequete.Retour!, false);
            WindowManager.ShowWindow(l_VoirRequete, l_VoirRequete);
        }

        public ICommand ReinitialiserCommand
        {
            get
            {
                return _CommandReinitialiser ??= new DelegateCommand(ReinitialiserCommandeExecute);
            }
        }
        private void ReinitialiserCommandeExecute()
        {
            // The header is reset first. Setting Formule to empty then makes the formula dynamic,
            // so that CalculerFormule regenerates it.
            ReinitialiserHeaderCommandeExecute();
            Formule = string.Empty;
            CalculerFormule();
        }

        public ICommand ReinitialiserHeaderCommand
        {
            get
            {
                return _CommandReinitialiserHeader ??= new DelegateCommand(ReinitialiserHeaderCommandeExecute);
            }
        }
        private void ReinitialiserHeaderCommandeExecute()
        {
            // The texts are cleared before the flags are set. Once both flags are true, the Calcul
            // methods return generated text instead of the stored values.
            Libelle = string.Empty;
            ValeurAffichage = string.Empty;
            IsEnteteLibelleDynamique = true;
            IsEnteteValeurDynamique = true;
            Libelle = CalculLibelle();
            ValeurAffichage = CalculValeurAffichage();
        }

        public virtual Champ? SelectedChamp
        {
            get
            {
                // Two view-model kinds can carry the selected field. Any other selected item
                // counts as no field.
                if (_SelecteurFiltreChamp.SelectedItem is null)
                {
                    return null;
                }
                if (_SelecteurFiltreChamp.SelectedItem is SelectedChampVM l_ChampVM)
                {
                    return l_ChampVM.ObjetBinded;
                }
                if (_SelecteurFiltreChamp.SelectedItem is IChampVM l_IChampVM)
                {
                    return l_IChampVM.ObjetBinded;
                }
                return null;
            }
        }

        protected readonly SelecteurUnique<ISelectable> _SelecteurFiltreChamp;

        protected readonly ContainerGenerateurIdentifiantChamp _GenerateurIdentifiant;
        protected readonly Projet? _Projet;
        protected readonly WorkerManager? _WorkerManager;

        protected readonly SourceProjetClient? _Source;

        protected readonly Action _UpdateNbreFiltres;

        private readonly EnumTypeExecution _TypeExecution;

        private readonly Action<FiltreBase, EnumActionDeMiseAJour>? _UpdateImpactEtDependance;
        private ISelectable? _PreviousItem;
        private bool _SelectionModificationEnabledBlock;

        protected virtual void OnSelectionChampChanged(object? sender, SelectionEventArgs e)
        {
            // _SelectionModificationEnabledBlock is set while a refused change is reverted below.
            // This stops the reselection from running this handler again.
            if (SelectedChamp is null || _SelectionModificationEnabledBlock)
            {
                return;
            }
            bool l_IsModif = true;
            // Entered values of a Valeur filter belong to the old field. The user must confirm
            // before they are lost, unless the selection comes from OnContentRendered.
            if (!_ContentRendered && SelectedTypeFiltre == EnumFiltre.Valeur)
            {
                if (FiltreValeur!.Valeurs1.Any() || FiltreValeur.Valeur2.Any())
                {
                    l_IsModif = Prompt.ShowMessage(Traduction.rs_ChangerChampSupprimeSelection, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.YesNo, Traduction.rs_Confirmation) == EnumDialogResult.Yes;
                }
            }
            if (l_IsModif)
            {
                if (!_ContentRendered)
                {
                    NettoyerFiltreValeur();
                }

                // The field-dependent setup runs only when the item really changed, not when the
                // same item is raised again.
                if (_PreviousItem != _SelecteurFiltreChamp.SelectedItem)
                {
                    Initialiser_SelectedChamp();
                }
                CalculerFormule();

            }
            else
            {
                // On refusal the previous item is selected again under the block flag, so the
                // reverting event is ignored.
                _SelectionModificationEnabledBlock = true;
                _PreviousItem!.IsSelected = true;
                _SelectionModificationEnabledBlock = false;
            }
            _RegleIChampFiltreElement?.Verifier();
            FiltreValeur!.NotifierAffichageDateHeure();
            // The item is remembered after the handler runs, including after a revert, so the next
            // change can compare against it.
            _PreviousItem = _SelecteurFiltreChamp.SelectedItem;
        }

        /// <summary>
        /// Runs once the view is shown. It selects the field recorded by Initialiser and opens its
        /// parent nodes. _ContentRendered is raised only for this call, so the selection keeps the
        /// values loaded from the filter.
        /// </summary>
        public void OnContentRendered()
        {
            _ContentRendered = true;
            Capsule_FormuleModifiee();
            OnPropertyChanged(nameof(Formule));
            if (SelectedChamp is null)
            {
                ISelectable? l_ItemSelected = GetChamp(_IdChampSelected, _IdOwnerChampSelected);
                if (l_ItemSelected != null)
                {
                    l_ItemSelected.IsSelected = true;
                    OuvrirParents((IElementBringIntoView)_SelecteurFiltreChamp.SelectedItem);
                }
                else if (_SelecteurFiltreChamp.SelectedItem != null)
                {
                    // If the recorded field can no longer be found, any leftover selection is
                    // removed.
                    _SelecteurFiltreChamp.SelectedItem.IsSelected = false;
                }
            }
            _ContentRendered = false;
        }

        /// <summary>
        /// Loads every editable property from the bound filter. The backing fields are set directly
        /// and the change is notified by hand, which keeps the setters from recomputing the formula
        /// or the rules during loading.
        /// </summary>
        protected virtual void Initialiser(Champ? selectedChamp)
        {
            Filtre _Filtre = _Element.ObjetBinded;
            _IsToujoursAppliqued = _Filtre.IsToujoursAppliqued;
            OnPropertyChanged(nameof(IsToujoursAppliqued));
            _IsAfficher = _Filtre.IsAfficher;
            OnPropertyChanged(nameof(IsAfficher));
            _SelectedOperateur = _Filtre.Operateur;
            OnPropertyChanged(nameof(SelectedOperateur));
            OnPropertyChanged(nameof(IsOperateur2Operandes));
            OnPropertyChanged(nameof(IsOperateurPlusieursValeurs));
            OnPropertyChanged(nameof(SelectedNommableOperateur));
            OnPropertyChanged(nameof(IsTabControlVisible));
            _IsFormuleDynamique = _Filtre.IsTexteDynamique;
            OnPropertyChanged(nameof(IsFormuleDynamique));
            Langue = _Filtre.TexteFormuleTelbeZa.Langue;

            try
            {
                // Stored formulas hold field identifiers. They are shown with field names, and a
                // failed translation leaves an empty formula.
                _TexteFormuleTelbeZa = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(_Filtre.TexteFormuleTelbeZa, this._GenerateurIdentifiant, EnumSensTraductionChamp.IdentifiantVersNom, _Projet);
            }
            catch (Exception l_Exception)
            {
                Journal.EcrireException(l_Exception);
                _TexteFormuleTelbeZa = string.Empty;
            }
            Capsule_FormuleModifiee();
            OnPropertyChanged(nameof(Formule));

            _IsEnteteLibelleDynamique = _Filtre.IsEnteteLibelleDynamique;
            _EnteteLibelle = _Filtre.EnteteLibelle;
            OnPropertyChanged(nameof(Libelle));
            _IsEnteteValeurDynamique = _Filtre.IsEnteteValeurDynamique;

            // The AxeBase token in the stored header value is shown as the "vide" translation with
            // its first and last characters removed. The match ignores case.
            _EnteteValeur = MyCore.FW.Helper.StringHelper.Remplacer(_Filtre.EnteteValeur, MyKernel.BI.Moteur.EnumExpressionFormuleValide.AxeBase.Value, Traduction.rs_Vide.Substring(1, Traduction.rs_Vide.Length - 2), StringComparison.OrdinalIgnoreCase);
            OnPropertyChanged(nameof(ValeurAffichage));

            if (selectedChamp != null)
            {
                _IdChampSelected = selectedChamp.Identifiant;
                // The owner of the field is cast to IIdentifiable without a check.
                _IdOwnerChampSelected = ((IIdentifiable)selectedChamp.Owner).Identifiant;
            }

            if (_Filtre.Agregation.IsAgreged())
            {
                InitialiserAgregation(selectedChamp, _Filtre.Agregation);
            }

            // A Valeur filter saved with a no-value operator is opened as a boolean formula, which
            // matches what SelectedOperateurChanged enforces.
            if (_Filtre.FiltreType == EnumFiltre.Valeur && _SelectedOperateur.IsOperateurSansValeur())
            {
                _SelectedTypeFiltre = EnumFiltre.SansParametre;
            }
            else
            {
                _SelectedTypeFiltre = _Filtre.FiltreType;
            }
            OnPropertyChanged(_SelectedTypeFiltreName);
            // The rule list is rebuilt from scratch on each Initialiser, one rule per sub view
            // model that exists. The PreviousRecordRule always comes last.
            Regles.Clear();

            FiltreValeur = CreerFiltreValeurVM();

            if (FiltreValeur != null)
            {
                Regles.Add(FiltreValeur.RegleFiltreValeur);
            }

            FiltreAttribut = CreerAttributVM();

            if (FiltreAttribut != null)
            {
                Regles.Add(FiltreAttribut.RegleFiltreAttribut);
            }

            FiltreChamp = CreerFiltreChampVM();

            if (FiltreChamp != null)
            {
                Regles.Add(FiltreChamp.RegleFiltreChamp);
            }

            FiltreZone = CreerFiltreZoneVM();

            if (FiltreZone != null)
            {
                Regles.Add(FiltreZone.RegleFiltreZone);
            }

            // PreviousRecordRule is built from whether the execution type allows the
            // previous-record feature.
            _RegleIChampFiltreElement = new MyKernel.RUI.VueModele.Regle.PreviousRecordRule(this, _TypeExecution.IsAutorisePreviousRecord());
            Regles.Add(_RegleIChampFiltreElement);

        }

        protected virtual void InitialiserAgregation(Champ? selectedChamp, EnumAgregation agregation)
        {
            _IsAgregationSelectionModifiable = false;

            // Aggregations are listed only for HAVING filters with a field. Otherwise the
            // aggregation is cleared without a notification from the setter.
            if (!IsFiltreWhere && selectedChamp != null)
            {
                ChargerAgrations(selectedChamp, agregation);
            }
            else
            {
                _AgregationNommable = null;
            }

            OnPropertyChanged(nameof(AgregationNommable));

            _IsAgregationSelectionModifiable = true;
        }
        private FiltreAttributVM? CreerAttributVM()
        {
            if (_Projet is null)
            {
                return null;
            }
            return new FiltreAttributVM(_Element.ObjetBinded, this, _Projet);
        }

        protected abstract FiltreChampBaseVM CreerFiltreChampVM();
        protected abstract FiltreValeurVM CreerFiltreValeurVM();
        protected abstract FiltreZoneVM CreerFiltreZoneVM();

        private Filtre CreerFiltreBase()
        {
            // Works on a clone of the bound filter, so that generating text or display values
            // never changes the filter being edited.
            FiltreVM l_NewFiltre = FabriqueFiltreVM.CreerFiltreVM(Cloneur.Cloner(_Element.ObjetBinded), _Manager, _UndoRedoManager, null, _UpdateNbreFiltres, null, _Projet, _TypeExecution.IsAutorisePreviousRecord());
            UndoRedoManager.Do(CreerUndoRedoPourModification(l_NewFiltre));
            return l_NewFiltre.ObjetBinded;
        }
        /// <summary>
        /// Regenerates the formula only when it is dynamic. A user-typed formula is kept as it is.
        /// The rules are checked before the labels are recomputed, because CalculValeurAffichage
        /// relies on IsValide.
        /// </summary>
        public void CalculerFormule()
        {
            Filtre l_NewFiltre = CreerFiltreBase();
            #region Recuperation du texte formule

            if (IsFormuleDynamique)
            {
                try
                {
                    GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(l_NewFiltre, false);

                    _TexteFormuleTelbeZa = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(l_NewFiltre.TexteFormuleTelbeZa, _GenerateurIdentifiant, EnumSensTraductionChamp.IdentifiantVersNom, _Projet);
                }
                catch (Exception)
                {
                    //Formule invalide
                    _TexteFormuleTelbeZa = string.Empty;
                }
            }

            Capsule_FormuleModifiee();
            OnPropertyChanged(nameof(Formule));
            VerifierRegles();
            Libelle = CalculLibelle();
            ValeurAffichage = CalculValeurAffichage();
            #endregion Recuperation du texte formule
        }
        /// <summary>
        /// When dynamic, this returns an empty string unless the filter is valid and the operator
        /// takes a value. Otherwise the stored value is returned.
        /// </summary>
        private string? CalculValeurAffichage()
        {
            if (IsEnteteValeurDynamique)
            {
                string? l_TexteAffichage = string.Empty;
                if (IsValide().IsOperationReussie && !_SelectedOperateur.IsOperateurSansValeur())
                {
                    l_TexteAffichage = CreerFiltreBase().CalculeValeurAffichage();
                }

                return l_TexteAffichage;
            }
            return ValeurAffichage;
        }

        /// <summary>
        /// Builds "alias + separator + name", wrapped as "Agg(...)" when an aggregation is set,
        /// then followed by the operator label. For example, with alias T, field Prix, an
        /// aggregation and "=", the result is Agg(T&lt;sep&gt;Prix) followed by the two
        /// "&amp;#160;" markers and "=". The markers are literal text, so Trim does not remove
        /// them.
        /// </summary>
        private string? CalculLibelle()
        {
            if (IsEnteteLibelleDynamique && SelectedChamp != null)
            {
                string? l_NomChamp = string.Empty;
                if (SelectedChamp.Owner is Table l_Table)
                {
                    l_NomChamp = l_Table.Alias + Table.SEPARATEUR_ALIAS_NAME;
                }

                l_NomChamp += SelectedChamp.Nom;
                return ((_AgregationNommable != null ? _AgregationNommable.Valeur.GetLibelle() + "(" + l_NomChamp + ")&#160;" : l_NomChamp) + "&#160;" + SelectedOperateur.GetLibelle(true, false)).Trim();
            }

            return Libelle;
        }
        protected virtual void VerifierRegles()
        {
            _RegleIChampFiltreElement?.Verifier();
            _RegleFiltreValeur?.RegleFiltreValeur.Verifier();
            _RegleFiltreAttribut?.RegleFiltreAttribut.Verifier();
            _RegleFiltreChamp?.RegleFiltreChamp.Verifier();
        }

        /// <summary>
        /// Walks back from the cursor to decide whether it is inside a field reference. On "a
        /// [Prix" with the cursor at 7, '[' is found at 2, so the method returns true with start 2.
        /// On "a Prix" with the cursor at 6, the space at 1 stops the search and the method returns
        /// false with start 2. A cursor at 0 returns false with start 0.
        /// </summary>
        public bool IsCurseurDansChamp(int positionCurseurCourante, string texte, out int positionDebut)
        {
            for (int l_Position = positionCurseurCourante - 1; l_Position >= 0; l_Position--)
            {
                if (texte[l_Position] == '[')
                {
                    positionDebut = l_Position;
                    return true;
                }
                else if (!char.IsLetterOrDigit(texte[l_Position]))
                {
                    positionDebut = l_Position + 1;
                    return false;
                }
            }

            positionDebut = 0;
            return false;
        }
        private IEnumerable<IDescriptionNommed>? _ElementsCompletion;
        public IEnumerable<IDescriptionNommed> GetElementsCompletion()
        {
            // The completion list is built on first use and then kept for the life of this view
            // model.
            return _ElementsCompletion ??= EnumererChampPourCompletion();
        }

        private IEnumerable<IDescriptionNommed> EnumererChampPourCompletion()
        {
            return ChampHelper.EnumererArbreChamp(GetChamps()).OfType<Champ>().Select(l_Champ => new ChampDescriptionNommed(l_Champ, _GenerateurIdentifiant, _Projet));
        }

        public IEnumerable<EnumFormule> FormulesAllowed => FormuleBIHelper.GetToutesFormules().Where(l_Formule => l_Formule.IsFormuleAllowedInFormuleSuiviFonctionnalite());
        private readonly List<CompletionContextuelBase> _CompletionContextuels = [];
        public List<CompletionContextuelBase> CompletionContextuels => _CompletionContextuels;

        public void FocusPerdu()
        {

        }

        public WorkerManager? WorkerManager => _WorkerManager;
        protected abstract IEnumerable<ChampBase> GetChamps();
        protected abstract ISelectable? GetChamp(string idChamp, string idOwnerChamp);
        public abstract IModeleSource GetModele();

        /// <summary>
        /// Fills the values collector with the attributes, variables, database name and lookup
        /// tables that the selected field's formulas need. Nothing happens without a persistence
        /// source, and the result is always success.
        /// </summary>
        public virtual RetourAvecErreur RecupererValeur(RecuperateurValeurs recuperateur, FiltreGroupe groupe, BaseDeDonnee? baseDeDonnee, bool isTraductionSQLPossible)
        {
            if (_Source?.PersistanceProjet is not null)
            {
                PersistanceProjetBase l_PersistanceProjet = (PersistanceProjetBase)_Source.PersistanceProjet;

                // The calculated-field formulas are generated first, because the fillers below
                // read them.
                ExecutionHelper.GenererFormulesChampsCalculed(SelectedChamp, false, true, (IChampOwner)GetModele(), false, l_PersistanceProjet.Projet, isTraductionSQLPossible, _TypeExecution, true);

                List<IFormuleBI> l_Formules = [SelectedChamp];

                RecuperateurValeursAttributsInitialisationHelper.RemplirRecuperateurValeursAttributs(recuperateur, _Source.UtilisateurLogged, l_Formules, groupe, null);

#if KERNEL_AFFECTER_VALEURS_ATTRIBUTS
                RecuperateurValeursAttributsUtilisationHelper.AffecterValeursAttributs(recuperateur, groupe, null, l_Formules);
#endif

                RecuperateurValeursVariablesInitialisationHelper.RemplirRecuperateurValeursVariables(recuperateur, l_Formules, baseDeDonnee, groupe, null);

                RecuperateurValeursVariablesUtilisationHelper.AffecterValeursVariables(recuperateur, groupe, null, l_Formules);

                RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(baseDeDonnee?.Nom, groupe, null, l_Formules);

                PersistanceProjetHelper.ChargerTableDeCorrespondance(l_Formules, groupe, null, l_PersistanceProjet.GetPersistance());

                RecuperateurValeursTablesDeCorrespondancesInitialisationHelper.RemplirTableDeCorrespondances(recuperateur, l_Formules, groupe, null);
            }

            return RetourAvecErreur.OperationReussie;
        }

        protected void NettoyerFiltreValeur()
        {
            // The entered values are kept while OnContentRendered runs, because they come from the
            // saved filter.
            if (FiltreValeur is null || _ContentRendered)
            {
                return;
            }

            FiltreValeur.RechercheValeur1VM.RechercheValeur = string.Empty;

            FiltreValeur.RechercheValeur2VM.RechercheValeur = string.Empty;

            FiltreValeur.ValeursChamps1?.Clear();
            FiltreValeur.ValeursChamps2?.Clear();
            FiltreValeur.Valeurs1?.Clear();
            FiltreValeur.Valeur2?.Clear();

            FiltreValeur.NotifierMasqueValeursChamps();
        }

        public ContainerGenerateurIdentifiantChamp GenerateurIdentifiant => _GenerateurIdentifiant;

        public void OuvrirParents(IElementBringIntoView itemSelected)
        {
            ElementIntoView = itemSelected;
        }
        /// <summary>
        /// Runs the setup that depends on the field: second value, aggregation list, disabled
        /// field, opened parent group, and for a dynamic Valeur filter the loading of known values.
        /// </summary>
        private void Initialiser_SelectedChamp()
        {
            if (SelectedChamp != null)
            {
                FiltreValeur!.MettreAJourValeurs2();

                // The current aggregation is kept if the new field allows it. Otherwise the
                // field's own aggregation is used.
                ChargerAgrations(SelectedChamp, AgregationNommable?.Valeur ?? SelectedChamp.Agregation);

                FiltreChamp?.DisableChamp(SelectedChamp);

                if (_SelecteurFiltreChamp.SelectedItem is IMyCompositeVM l_MyComposite && l_MyComposite.Parent is not null && !((IOuvrable)l_MyComposite.Parent).IsOuvert)
                {
                    ((IOuvrable)l_MyComposite.Parent).IsOuvert = true;
                }

                if (SelectedTypeFiltre == EnumFiltre.Valeur)
                {
                    if (IsFormuleDynamique)
                    {
                        bool l_IsValeursEnCache = MemoryCacheValeurChampHelper.Singleton!.TryGetValue(new CleMemoryCacheValeurChamp(SelectedChamp.Identifiant), out List<KeyValuePair<string, int>>? l_ValeurDejaPresentes);

                        // A null preference means "ask". True always loads the values, and false
                        // always clears them and reuses any values already cached for this field.
                        if (_Preference?.IsConfirmationVoirValeurFiltre == null)
                        {
                            bool l_NePlusDemander = false;

                            WindowHelper.SetCursorNull();
                            // The question is asked only for WHERE filters. HAVING filters with no
                            // saved preference do nothing here.
                            if (IsFiltreWhere)
                            {
                                EnumDialogResult l_Reponse;
                                if (_Preference == null)
                                {
                                    // Without a preference object there is nowhere to store "do
                                    // not ask again", so a plain yes/no dialog is shown.
                                    l_Reponse = Prompt.ShowMessage(string.Format(Traduction.rs_VoirValeurChampDemande, SelectedChamp.Nom), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo);
                                }
                                else
                                {
                                    l_Reponse = Prompt.ShowMessageWithCheckBox(string.Format(Traduction.rs_VoirValeurChampDemande, SelectedChamp.Nom), EnumCustomDialogIcons.Question, ref l_NePlusDemander, Traduction.rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo);
                                }

                                switch (l_Reponse)
                                {
                                    case EnumDialogResult.Yes: RemplirFiltreValeurDepuisValeurChamp(); break;
                                    case EnumDialogResult.No: NettoyerFiltreValeur(); if (IsFiltreWhere && l_IsValeursEnCache) { FiltreValeur!.AppliquerValeursChamps(l_ValeurDejaPresentes!.Select(l_KeyValue => l_KeyValue.Key).ToList()); } break;
                                }

                                // The answer is stored as the preference only when the box was
                                // ticked, and it is saved at once.
                                if (_Preference != null & l_NePlusDemander)
                                {
                                    _Preference.IsConfirmationVoirValeurFiltre = (EnumDialogResult.Yes == l_Reponse);
                                    _Manager.EnregistrerPreference();
                                    return;
                                }
                            }
                        }
                        else if (_Preference.IsConfirmationVoirValeurFiltre == true)
                        {
                            RemplirFiltreValeurDepuisValeurChamp();
                            return;
                        }
                        else
                        {
                            NettoyerFiltreValeur();
                            if (IsFiltreWhere && l_IsValeursEnCache)
                            {
                                FiltreValeur!.AppliquerValeursChamps(l_ValeurDejaPresentes!.Select(l_KeyValue => l_KeyValue.Key).ToList());
                            }
                        }
                    }
                }
            }
        }

        private void RemplirFiltreValeurDepuisValeurChamp()
        {
            FiltreValeur!.LancerRechercheValeurs();
            FiltreValeur.MettreAJourValeurs2();
        }

        /// <summary>
        /// Only HAVING filters have aggregations. If the requested aggregation is not allowed, the
        /// first allowed one is taken, and an empty list throws.
        /// </summary>
        private void ChargerAgrations(Champ p_Champ, EnumAgregation p_Agregation)
        {
            if (IsFiltreHaving)
            {
                AgregationsPossibles = p_Champ.Qualification.AgregationsPossibles(p_Champ.Type, false, false, false, false);
                NommableValeurTraduisibleVM<EnumAgregation>? l_ValeurTemp = AgregationsPossibles.FirstOrDefault(l_Agregation => l_Agregation.Valeur == p_Agregation);
                if (l_ValeurTemp == null)
                {
                    AgregationNommable = AgregationsPossibles.First();
                }
                else
                {
                    AgregationNommable = l_ValeurTemp;
                }
                OnPropertyChanged(nameof(AgregationsPossibles));
                OnPropertyChanged(nameof(AgregationNommable));
                OnPropertyChanged(nameof(IsShowAgregationPossible));
            }
        }
        /// <summary>
        /// The creation step is grouped with the modification step so that a single undo removes
        /// both. The label comes from the creation step.
        /// </summary>
        protected override UndoRedoBase CreerUndoRedoPourCreation(FiltreVM filtre)
        {
            List<UndoRedoBase> l_UndoRedos = [new UndoRedo.CreerFiltre(filtre, _FiltreParent, _IndexFiltre, SelectedChamp?.Nom, _UpdateNbreFiltres, _UpdateImpactEtDependance), CreerUndoRedoPourModification(filtre)];
            return new UndoRedoComposite(l_UndoRedos, l_UndoRedos.First().GetLibelle()!);
        }

        /// <summary>
        /// The sub-steps are added in a fixed order: attributes, field, values, then the filter
        /// itself. The composite takes the label of the filter step.
        /// </summary>
        protected override UndoRedoBase CreerUndoRedoPourModification(FiltreVM filtre)
        {
            List<UndoRedoBase> l_ListeModificationFiltre = [];
            if (FiltreAttribut != null)
            {
                l_ListeModificationFiltre.Add(FiltreAttribut.CreerUndoRedoPourModification(filtre));
            }
            if (FiltreChamp != null)
            {
                l_ListeModificationFiltre.Add(FiltreChamp.CreerUndoRedoPourModification(filtre));
            }
            if (FiltreValeur != null)
            {
                l_ListeModificationFiltre.Add(FiltreValeur.CreerUndoRedoPourModification(filtre));
            }
            ModifierFiltreVM l_UndoRedosFiltre = new(filtre, this, SelectedChamp?.Nom, _UpdateNbreFiltres, _UpdateImpactEtDependance);
            l_ListeModificationFiltre.Add(l_UndoRedosFiltre);
            return new UndoRedoComposite(l_ListeModificationFiltre, l_UndoRedosFiltre.GetLibelle()!);
        }

        /// <summary>
        /// Checks stop at the first failure, in this order: base, field, values, attributes.
        /// </summary>
        public override RetourAvecErreur IsValide()
        {
            RetourAvecErreur l_RetourAvecErreur = base.IsValide();
            if (!l_RetourAvecErreur.IsOperationReussie)
            {
                return l_RetourAvecErreur;
            }
            if (FiltreChamp is not null)
            {
                l_RetourAvecErreur = FiltreChamp.IsValide();
                if (!l_RetourAvecErreur.IsOperationReussie)
                {
                    return l_RetourAvecErreur;
                }

            }
            if (FiltreValeur is not null)
            {
                l_RetourAvecErreur = FiltreValeur.IsValide();
                if (!l_RetourAvecErreur.IsOperationReussie)
                {
                    return l_RetourAvecErreur;
                }
            }
            if (FiltreAttribut is not null)
            {
                l_RetourAvecErreur = FiltreAttribut.IsValide();
                if (!l_RetourAvecErreur.IsOperationReussie)
                {
                    return l_RetourAvecErreur;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The value requester is released when the screen closes, as it is after Ajouter.
        /// </summary>
        public override void OnFermer()
        {
            base.OnFermer();
            FiltreValeur?.LibererRequeteur();
        }
    }
}
