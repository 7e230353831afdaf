/*
 * Dialog window where the user picks a connection provider, either a classic database type or a
 * Connect Cloud source, and then one of that provider's kinds. Choosing a provider rebuilds the
 * kind list, preselects its first entry and re-runs the selection rule; the Next command is
 * enabled only while that rule holds. For a Connect Cloud source, the authenticate command obtains
 * an OAuth token, builds the cloud database object off the UI thread, re-checks the rule and, if
 * it passes, runs Next itself. SetTypeConnexion and GetTypeConnexion convert between an
 * EnumConnexion and the two selections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace App.Views
{
    internal sealed partial class ConnexionDialogVM : FormVM
    {

        /// <summary>
        /// Together with _isAfficherConnectCloud this decides IsAfficherConnectCloud: the cloud
        /// section shows only when cloud is allowed and this flag is false.
        /// </summary>
        private readonly bool _isConnecter;
        private readonly bool _isAfficherConnectCloud;
        private readonly List<NommableValeurVM<ConnectionSearchItem>> _typesConnexions;
        private readonly string _titreFenetre;
        private readonly string _libelleBoutonFermerSuivant;
        /// <summary>
        /// Precomputed member names passed to OnPropertyChanged, so the notifications use the same
        /// names as the properties.
        /// </summary>
        private static readonly string NomIsAuthentificationConnectCloudNeeded = ReflexionHelper<ConnexionDialogVM>.GetNomMembreAvecAjout(vm => vm.IsAuthentificationConnectCloudNeeded);

        private string _texteRechercheConnexion;
        private static readonly string NomTexteRechercheConnexion = ReflexionHelper<ConnexionDialogVM>.GetNomMembreAvecAjout(vm => vm.TexteRechercheConnexion);
        private NommableValeurVM<ConnectionSearchItem> _selectedTypeConnexion;
        private static readonly string NomSelectedTypeConnexion = ReflexionHelper<ConnexionDialogVM>.GetNomMembreAvecAjout(vm => vm.SelectedTypeConnexion);
        private NommableValeurVM<DataProviderKind>? _selectedSpecsTypesConnexions;
        private static readonly string NomSelectedSpecsTypesConnexions = ReflexionHelper<ConnexionDialogVM>.GetNomMembreAvecAjout(vm => vm.SelectedSpecsTypesConnexions);
        private static readonly string NomIsPlusieursSpecsTypesConnexionsPossibles = ReflexionHelper<ConnexionDialogVM>.GetNomMembreAvecAjout(vm => vm.IsPlusieursSpecsTypesConnexionsPossibles);
        /// <summary>
        /// Shared by every provider item, since each item receives it at construction;
        /// SetTypeConnexion and the cloud handler go through its SelectedItem.
        /// </summary>
        private readonly SelecteurUnique<NommableValeurVM<ConnectionSearchItem>> _selecteurTypesConnexion;
        private readonly MyObservableNommableValeurCollection<DataProviderKind> _specsTypesConnexions;
        private readonly RegleLambda _regleSelectionValide;
        private ICommand _suivantCommand;
        private ICommand _annulerCommand;
        private ICommand? _testerConnexionCloudConnectCommand;
        private ICommand? _annulerTentativeConnexionConnectCloudCommand;

        internal ConnexionDialogVM(bool isConnecter, bool isAfficherConnectCloud, bool isAfficherTypeConnexionAutre)
        {
            _isConnecter = isConnecter;
            _isAfficherConnectCloud = isAfficherConnectCloud;
            _titreFenetre = isAfficherConnectCloud ? Traduction.rs_NouvelleConnexion : Traduction.rs_TypeDeConnexion;
            _libelleBoutonFermerSuivant = isAfficherConnectCloud ? Traduction.rs_Suivant : Traduction.rs_Fermer;
            List<DatabaseType> typesConnexions = DatabaseProviders.GetDatabaseTypes(isConnecter, isAfficherConnectCloud).ToList();

            // The generic Connect Cloud entry is removed because, when cloud is shown, each cloud
            // source is added below as a separate item.
            typesConnexions.Remove(DatabaseType.CDataConnectCloud);
            // Must be assigned before the items are built on the next line, because each item's
            // constructor reads SelecteurTypesConnexion; built any earlier, the items would
            // receive null.
            _selecteurTypesConnexion = new SelecteurUnique<NommableValeurVM<ConnectionSearchItem>>(StringDecoder.GetText(-1034653057));
            _typesConnexions = typesConnexions.Select(typeConnexion => new NommableValeurVM<ConnectionSearchItem>(new ConnectionSearchItem(typeConnexion), _ => DatabaseProviders.GetNomEtableFromEnum(typeConnexion), SelecteurTypesConnexion))
                                    .ToList();
            if (isAfficherConnectCloud)
            {
                var typesConnexionsConnectCloud = TypeConnexionConnectCloudVMHelper.GetTypesConnexionsVM().ToList();
                // Undefined is not a real cloud source, so it is never offered.
                typesConnexionsConnectCloud.Remove(EnumTypeConnexionConnectCloud.Undefined);

                _typesConnexions.AddRange(typesConnexionsConnectCloud.Select(en => new NommableValeurVM<ConnectionSearchItem>(new ConnectionSearchItem(en), _ => en.GetLibelle(), SelecteurTypesConnexion)).ToList());
            }

            // Starts empty and is filled by RefreshSpecsTypesConnexions each time a provider is
            // selected.
            _specsTypesConnexions = new MyObservableNommableValeurCollection<DataProviderKind>(new List<DataProviderKind>(), sel => sel.GetLibelle());

            // Created before any property setter can run, since the selection setters call
            // RegleSelectionValide.Verifier.
            _regleSelectionValide = new RegleLambda(VerifierSelection);

            // Nothing is selected yet, so the rule starts broken with the select-a-provider
            // message and Next stays disabled.
            RegleSelectionValide.Verifier();

            this.InitializeComponent();
        }


        public override string NomUniquePourSizeForm => StringDecoder.GetText(-1034653154);

        /// <summary>
        /// Shifts Top by half the height change so the window stays vertically centred. Example:
        /// height 400 to 500 gives Top += 200 then -= 250, a net move of -50, so the window grows
        /// 50 up and 50 down.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
            Top += info.PreviousSize.Height / 2;
            Top -= info.NewSize.Height / 2;
            
            base.OnRenderSizeChanged(info);
        }

        public string TitreFenetre => _titreFenetre;


        public string LibelleBoutonFermerSuivant => _libelleBoutonFermerSuivant;

        public bool IsAfficherConnectCloud => _isAfficherConnectCloud && !_isConnecter;

        /// <summary>
        /// True while there is no token, including when no cloud object exists yet, and the
        /// selected item is a cloud source.
        /// </summary>
        public bool IsAuthentificationConnectCloudNeeded => BaseDeDonneeCDataConnectCloud?.TokenOAuth == null && SelectedTypeConnexion is { } && SelectedTypeConnexion.Valeur.IsConnectCloud;


        public BaseDeDonneeCDataConnectCloud? BaseDeDonneeCDataConnectCloud { get; private set; }

        public string TexteRechercheConnexion
        {
            get => _texteRechercheConnexion;
            set
            {
                // The search runs before the change notification, so observers see the filtered
                // tree. Only the cloud items are searched.
                _texteRechercheConnexion = value;
                
                RechercherConnexions();

                OnPropertyChanged(NomTexteRechercheConnexion);
            }
        }

        private void RechercherConnexions()
        {
            foreach (var nommableValeurVM in TypesConnexionsConnectCloud)
            {
                TreeViewHelper.Rechercher(nommableValeurVM.Valeur, TexteRechercheConnexion, false);
            }
        }

        public NommableValeurVM<ConnectionSearchItem> SelectedTypeConnexion
        {
            get => _selectedTypeConnexion;
            set
            {
                // Order: notify, refresh the authentication flag, then rebuild the kinds, which
                // also sets a kind and verifies. The final Verifier covers null, where the refresh
                // returns early and leaves the previous kinds.
                _selectedTypeConnexion = value;

                OnPropertyChanged(NomSelectedTypeConnexion);

                RefreshIsAuthentificationConnectCloudNeeded();

                RefreshSpecsTypesConnexions();

                RegleSelectionValide.Verifier();
            }
        }

        public NommableValeurVM<DataProviderKind>? SelectedSpecsTypesConnexions
        {
            get => _selectedSpecsTypesConnexions;
            set
            {
                _selectedSpecsTypesConnexions = value;

                OnPropertyChanged(NomSelectedSpecsTypesConnexions);

                RegleSelectionValide.Verifier();
            }
        }

        /// <summary>
        /// Lets the view show the kind chooser only when there is a real choice;
        /// RefreshSpecsTypesConnexions raises its notification.
        /// </summary>
        public bool IsPlusieursSpecsTypesConnexionsPossibles => SpecsTypesConnexions.Count > 1;

        public string LibelleTesterConnexion => Traduction.rs_SAuthentifier;

        public SelecteurUnique<NommableValeurVM<ConnectionSearchItem>> SelecteurTypesConnexion => _selecteurTypesConnexion;

        public MyObservableNommableValeurCollection<DataProviderKind> SpecsTypesConnexions => _specsTypesConnexions;

        /// <summary>
        /// Both lists split the one item list by IsConnectCloud; a null entry would pass both
        /// filters.
        /// </summary>
        public IEnumerable<NommableValeurVM<ConnectionSearchItem>> TypesConnexionsClassique => _typesConnexions.Where(nommableValeurVM => nommableValeurVM is { Valeur.IsConnectCloud: false } || nommableValeurVM == null);

        public IEnumerable<NommableValeurVM<ConnectionSearchItem>> TypesConnexionsConnectCloud => _typesConnexions.Where(nommableValeurVM => nommableValeurVM is { Valeur.IsConnectCloud: true } || nommableValeurVM == null);

        public RegleLambda RegleSelectionValide => _regleSelectionValide;

        /// <summary>
        /// Checks run in order and the first failure's message wins. Example: a cloud source with a
        /// kind selected but no authentication yet gets the authenticate message.
        /// </summary>
        private IRetourAvecErreur VerifierSelection()
        {
            if (SelectedTypeConnexion?.Valeur is null)
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezSelectionnerFournisseur, null, false, null);
            }

            if (SelectedSpecsTypesConnexions is null)
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezSelectionnerTypeConnexion, null, false, null);
            }

            if (SelectedTypeConnexion.Valeur.IsConnectCloud && BaseDeDonneeCDataConnectCloud == null)
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezAuthentifierCDataConnectCloud, null, false, null);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Created lazily on first read; CanExecute reflects the rule's current state.
        /// </summary>
        public ICommand SuivantCommand => _suivantCommand ?? (_suivantCommand = new DelegateCommand(SuivantCommandHandler, CanSuivantCommandHandler));

        private bool CanSuivantCommandHandler() => RegleSelectionValide.IsRespected;

        private void SuivantCommandHandler()
        {
            DialogResult = true;

            Close();
        }

        public ICommand AnnulerCommand => _annulerCommand ?? (_annulerCommand = new DelegateCommand(AnnulerCommandHandler));

        private void AnnulerCommandHandler()
        {
            DialogResult = false;

            Close();
        }

        public ICommand? TesterConnexionCloudConnectCommand => _testerConnexionCloudConnectCommand ?? (_testerConnexionCloudConnectCommand = new DelegateCommand(TesterConnexionCloudConnectCommandHandler, CanTesterConnexionCloudConnectCommandHandler));

        /// <summary>
        /// Runs as async void from a command, so it drives the loading indicators itself rather
        /// than returning a task.
        /// </summary>
        private async void TesterConnexionCloudConnectCommandHandler()
        {
            WindowHelper.SetCursorWait();

            IsChargementEnCours = true;
            IsAfficherChargementBoutonAnnuler = true;

            // An earlier token attempt may still be pending; it is awaited on the thread pool so
            // the UI stays responsive.
            if (TokenConnectionInitializer.IsTentativeEnCours())
            {
                LibelleChargementEnCours = Traduction.rs_PrecedenteTentativeConnexionAnnuleeOuEchoueeVeuillezPatienterConnectCloud;

                await Task.Run(() => TokenConnectionInitializer.AttendreFinTentative());
            }

            LibelleChargementEnCours = Traduction.rs_AuthentificationEnCours;

            var retourAv = await TokenConnectionInitializer.ObtenirTokenAsync();

            // Returns without resetting the loading state;
            // AnnulerTentativeConnexionConnectCloudCommandHandler clears it when the user cancels.
            if (retourAv.IsAnnuled)
            {
                return;
            }

            WindowHelper.BringToFront(Application.Current.MainWindow);

            // When no token came back, the translated errors are shown and the loading state is
            // reset, leaving the dialog open.
            if (!retourAv.TryGetRetour(out var tokenCData))
            {
                Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retourAv));

                SetCursorNull();

                return;
            }

            LibelleChargementEnCours = Traduction.rs_RecuperationDesSourcesDeDonnees;

            // Building the database object is done off the UI thread because it fetches the data
            // sources.
            BaseDeDonneeCDataConnectCloud = await Task.Run(() => BaseDeDonneeCDataConnectCloudSources.Creer(tokenCData));

            //Après la récupération des sources de données, si elle sont pertinentes, on accepte la fenêtre
            SetCursorNull();

            // The rule now passes its third check because the cloud object has been set, so it is
            // checked again before closing.
            RegleSelectionValide.Verifier();

            if (RegleSelectionValide.IsRespected)
            {
                // Records which cloud source the user chose on the new database object, read from
                // the shared selector.
                BaseDeDonneeCDataConnectCloud.SourceDeDonneeConnectCloud = SelecteurTypesConnexion.SelectedItem!.Valeur.EnumTypeConnexionConnectCloud;

                // Uses the Next command, so the dialog closes with DialogResult true exactly as if
                // the user had pressed it.
                SuivantCommand.Execute(null);
            }
        }

        /// <summary>
        /// Authentication can start as soon as any provider is selected.
        /// </summary>
        private bool CanTesterConnexionCloudConnectCommandHandler() => SelectedTypeConnexion is { };

        public ICommand? AnnulerTentativeConnexionConnectCloudCommand => _annulerTentativeConnexionConnectCloudCommand ?? (_annulerTentativeConnexionConnectCloudCommand = new DelegateCommand(AnnulerTentativeConnexionConnectCloudCommandHandler));

        /// <summary>
        /// Resets the cursor and loading indicators first, then cancels the attempt still pending
        /// in TokenConnectionInitializer.
        /// </summary>
        private void AnnulerTentativeConnexionConnectCloudCommandHandler()
        {
            WindowHelper.SetCursorNull();

            IsChargementEnCours = false;
            LibelleChargementEnCours = string.Empty;
            IsAfficherChargementBoutonAnnuler = false;

            TokenConnectionInitializer.AnnulerTentative();
        }

        private void RefreshSpecsTypesConnexions()
        {
            if (SelectedTypeConnexion?.Valeur is null)
            {
                return;
            }

            // This provider must have at least one kind, since First below throws on an empty
            // list.
            var specsTypesConnexions = DatabaseProviders.GetProviderKinds(SelectedTypeConnexion.Valeur.EnumTypeConnexion);

            SpecsTypesConnexions.Clear();

            // Unlike the provider items, the kind items get no selector.
            SpecsTypesConnexions.AddRange(specsTypesConnexions.Select(sel => new NommableValeurVM<DataProviderKind>(sel, se => se.GetLibelle(), null)));

            // Preselecting the first kind runs that setter, which re-verifies the rule, so a
            // provider with a single kind is valid at once.
            SelectedSpecsTypesConnexions = SpecsTypesConnexions.First();

            OnPropertyChanged(NomIsPlusieursSpecsTypesConnexionsPossibles);
        }

        private void RefreshIsAuthentificationConnectCloudNeeded() => OnPropertyChanged(NomIsAuthentificationConnectCloudNeeded);

        internal void SetTypeConnexion(EnumConnexion enumTypeConnexion)
        {
            // Splits the combined enum into the provider type and its specific kind.
            var (enumTypeConnexionParam, typeFournisseurSpecifique) = DatabaseProviders.GetProviderInfo(enumTypeConnexion);

            SelecteurTypesConnexion.SelectedItem = _typesConnexions.FirstOrDefault(sel => sel.Valeur.EnumTypeConnexion == enumTypeConnexionParam);

            // Looks up the kind among those currently in SpecsTypesConnexions; with no match the
            // value is null and the rule reports a missing kind.
            SelectedSpecsTypesConnexions = SpecsTypesConnexions.FirstOrDefault(sel => Equals(sel.Valeur, typeFournisseurSpecifique));
        }

        /// <summary>
        /// Inverse of SetTypeConnexion; both selections must be set, which holds whenever the rule
        /// is respected.
        /// </summary>
        internal EnumConnexion GetTypeConnexion()
        {
            return DatabaseProviders.ToEnumConnexion(SelectedTypeConnexion.Valeur.EnumTypeConnexion, SelectedSpecsTypesConnexions.Valeur);
        }

        /// <summary>
        /// Same reset as the cancel handler, but without cancelling a token attempt; used after a
        /// failed authentication and after building the cloud object.
        /// </summary>
        private void SetCursorNull()
        {
            WindowHelper.SetCursorNull();

            IsChargementEnCours = false;
            IsAfficherChargementBoutonAnnuler = false;
            LibelleChargementEnCours = string.Empty;
        }
    }
}
