/*
 * A view model that lets the user pick a drive account from the project and, for some drives, an
 * API token type, and keeps a token whose type matches that choice. The selection is not stored
 * here: SelectedDrive reads and writes the identifier held by the IDriveOwner, and SelectedAPI is
 * derived from the current token's type. The undo/redo setters clean the existing token, apply the
 * new choice, then run AuthentificationCommand, which calls DriveRUIHelper and, on success,
 * invokes the caller's token callback. Change notifications are raised by cached member names,
 * grouped in UpdateSelectedDrive, UpdateSelectedAPI and UpdateHasToken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public class SelectionDriveVM : VueModeleBase, ISelectionAnnulable
    {
        #region Champs

        /// <summary>
        /// Supplies the identifier passed to GetToken when a model's stored token is loaded; it is
        /// only invoked in the constructor.
        /// </summary>
        protected readonly Func<string? > _GetId;
        /// <summary>
        /// Holds the selected drive identifier; SelectedDrive reads and writes it, so any change
        /// made on the owner is seen here.
        /// </summary>
        protected readonly IDriveOwner _DriveOwner;
        protected readonly Projet _Projet;
        /// <summary>
        /// Invoked through SetToken after a successful authentication or after the token is
        /// cleaned, so the caller learns the token changed.
        /// </summary>
        private readonly Action? _SetToken;
        /// <summary>
        /// Invoked after each drive or API selection, and by MettreAJourOneDrive when no drive was
        /// selected before the refresh.
        /// </summary>
        private readonly Action? _SetCompteDrive;
        protected readonly PersistanceMySystemClientProgramation _Persistance;
        private readonly bool _IsModel;
        protected readonly ConfigurationServeur _ConfigurationServeur;
        private readonly ListCollectionView _ListeDrivesView;
        /// <summary>
        /// True when a model had no stored token at construction; it keeps the API list hidden
        /// through IsListeAPIVisible.
        /// </summary>
        protected bool _IsNewModel;
        private readonly ObservableCollectionAddRange<NommableValeurTraduisibleVM<Drive>> _ListeDrive;
        private readonly ObservableCollectionAddRange<NommableValeurTraduisibleVM<EnumTypeToken>> _ListeAPI;
        private TokenBase? _Token;

        #endregion

        #region Membres statiques

        /// <summary>
        /// Property names computed once by the static constructor and passed to OnPropertyChanged,
        /// so notifications don't rebuild them on each call.
        /// </summary>
        private static readonly string SELECTED_DRIVE_MEMBER_NAME, SELECTED_DRIVE_UNDO_REDO_MEMBER_NAME, SELECTED_API_MEMBER_NAME, SELECTED_API_UNDO_REDO_MEMBER_NAME, IS_LISTE_API_VISIBLE_MEMBER_NAME, IS_CAN_AUTHENTIFIER_DRIVE_MEMBER_NAME, 
            IS_LISTE_DRIVE_ENABLED_MEMBER_NAME, LIBELLE_LISTE_DRIVE_MEMBER_NAME, IS_MODIFICATION_IMPOSSIBLE_MEMBER_NAME;

        #endregion

        #region Constructeurs

        public SelectionDriveVM(IDriveOwner driveOwner, Projet projet, Func<string? > getId, Action? setToken, Action? setCompteDrive,
            PersistanceMySystemClientProgramation persistance, bool isModel, ConfigurationServeur configurationServeur)
        {
            _DriveOwner = driveOwner;
            _Projet = projet;
            _GetId = getId;
            _SetToken = setToken;
            _SetCompteDrive = setCompteDrive;
            _Persistance = persistance;
            _IsModel = isModel;
            _ConfigurationServeur = configurationServeur;

            // Each drive account of the project is wrapped for display; the API list below holds
            // every EnumTypeToken value.
            IEnumerable<NommableValeurTraduisibleVM<Drive>> lDrivesEnumerable = projet.GetCompteDrives().Select(e => new NommableValeurTraduisibleVM<Drive>(e));
            _ListeDrive = new(lDrivesEnumerable);
            _ListeAPI = new(EnumHelper.GetValeurs<EnumTypeToken>().Select(e => new NommableValeurTraduisibleVM<EnumTypeToken>(e)));

            // Bindings use the default view of ListeDrive, so setting CustomSort here orders the
            // displayed drives without reordering the collection itself.
            _ListeDrivesView = (ListCollectionView)CollectionViewSource.GetDefaultView(ListeDrive);
            _ListeDrivesView.CustomSort = new DriveComparer();

            // SelectedDrive looks up ListeDrive, so this must come after the list is filled; with
            // no matching drive the token stays null and the model is marked new.
            if (isModel)
            {
                this.Token = this.SelectedDrive?.Valeur.GetToken(_GetId(), true);
                if (this.Token == null)
                {
                    _IsNewModel = true;
                }
            }
        }

        static SelectionDriveVM()
        {
            SelectionDriveVM.SELECTED_DRIVE_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.SelectedDrive);
            SelectionDriveVM.SELECTED_DRIVE_UNDO_REDO_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.SelectedDriveUndoRedo);
            SelectionDriveVM.SELECTED_API_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.SelectedAPI);
            SelectionDriveVM.SELECTED_API_UNDO_REDO_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.SelectedAPIUndoRedo);
            SelectionDriveVM.IS_LISTE_API_VISIBLE_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.IsListeAPIVisible);
            SelectionDriveVM.IS_CAN_AUTHENTIFIER_DRIVE_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.IsCanAuthentifierDrive);
            SelectionDriveVM.IS_LISTE_DRIVE_ENABLED_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.IsListeDriveEnabled);
            SelectionDriveVM.LIBELLE_LISTE_DRIVE_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.LibelleListeDrive);
            SelectionDriveVM.IS_MODIFICATION_IMPOSSIBLE_MEMBER_NAME = ReflexionHelper<SelectionDriveVM>.GetNomMembreAvecAjout(p => p.IsModificationImpossible);
        }

        #endregion

        #region Interface publique

        /// <summary>
        /// Re-checks a stored token by calling AuthentifierInterneAsync and blocking until it ends;
        /// it does nothing without a selected drive or with an empty token, and on failure cleans
        /// the token and refreshes the dependent properties.
        /// </summary>
        public void Initialiser()
        {
            if (this.SelectedDrive != null && this.Token != null && !this.Token.IsVide())
            {
                DriveRUIHelper lDriveRUIHelper = DriveRUIHelper.Creer(this.SelectedDrive.Valeur.TypeDeDrive, this.Token.TypeToken, _ConfigurationServeur);
                RetourAvecErreur<TokenBase> lRetourAvecErreur = AsyncHelper.CallAndWait(() => lDriveRUIHelper.AuthentifierInterneAsync(this.Token, this.SelectedDrive.Valeur, _IsModel));
                if (!lRetourAvecErreur.IsOperationReussie)
                {
                    this.Token.Clean();
                    this.UpdateHasToken();
                }
            }
        }

        public ObservableCollectionAddRange<NommableValeurTraduisibleVM<Drive>> ListeDrive => _ListeDrive;

        public ObservableCollectionAddRange<NommableValeurTraduisibleVM<EnumTypeToken>> ListeAPI => _ListeAPI;

        public virtual TokenBase? Token
        {
            get => _Token;
            protected set => _Token = value;
        }

        /// <summary>
        /// Indique s'il y a un compte drive associé au oneDrive
        /// </summary>
        public virtual bool HasToken => this.Token != null && !this.Token.IsVide();

        /// <summary>
        /// Getter returns the first entry whose identifier equals the owner's, or null when none
        /// matches or the list is empty.
        /// </summary>
        public NommableValeurVM<Drive>? SelectedDrive
        {
            get => this.ListeDrive.FirstOrDefault(e => e.Valeur.Identifiant == _DriveOwner.IdentifiantDrive);
            set
            {
                // A null selection is stored on the owner as an empty string, not null.
                string? lIdentifiant = value?.Valeur != null ? value.Valeur.Identifiant : string.Empty;
                _DriveOwner.IdentifiantDrive = lIdentifiant;

                // A non-empty token is kept as is; only a missing or empty one is replaced by an
                // empty token of the new drive's type, e.g. GoogleDrive gives TokenOAuth while
                // OneDrive, any other type or no selection gives TokenGraph.
                if (!this.HasToken)
                {
                    this.Token = this.SelectedDrive?.Valeur.TypeDeDrive switch
                    {
                        EnumTypeDrive.OneDrive => new TokenGraph(),
                        EnumTypeDrive.GoogleDrive => new TokenOAuth(),
                        _ => new TokenGraph()
                    };
                }

                _SetCompteDrive?.Invoke();
                this.UpdateSelectedDrive();
            }
        }

        /// <summary>
        /// Raises every property that depends on the selected drive, including the undo/redo mirror
        /// and the API list visibility.
        /// </summary>
        protected void UpdateSelectedDrive()
        {
            this.OnPropertyChanged(SELECTED_DRIVE_MEMBER_NAME);
            this.OnPropertyChanged(SELECTED_DRIVE_UNDO_REDO_MEMBER_NAME);
            this.OnPropertyChanged(IS_CAN_AUTHENTIFIER_DRIVE_MEMBER_NAME);
            this.OnPropertyChanged(IS_MODIFICATION_IMPOSSIBLE_MEMBER_NAME);
            this.OnPropertyChanged(IS_LISTE_API_VISIBLE_MEMBER_NAME);
        }

        /// <summary>
        /// Version undoRedo de <see cref="SelectedDrive"/>.
        /// </summary>
        public virtual NommableValeurVM<Drive>? SelectedDriveUndoRedo
        {
            get => this.SelectedDrive;
            set
            {
                // The token is cleaned before the drive changes; authentication then starts at
                // once when a drive is selected, the token is empty and exists.
                this.SupprimerTokenExecute();

                this.SelectedDrive = value;
                if (this.AuthentificationCommand.CanExecute(null) && this.IsCanAuthentifierDrive && 
                    this.Token != null)
                {
                    this.AuthentificationCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Liste API selectionee dans la listebox
        /// </summary>
        public NommableValeurVM<EnumTypeToken> SelectedAPI
        {
            // Matches the API entry to the token's type; with no token nothing matches and the
            // getter returns null.
            get => this.ListeAPI.FirstOrDefault(e => e.Valeur == this.Token?.TypeToken);
            private set
            {
                // As for the drive, a non-empty token is kept; otherwise OAuth gives TokenOAuth,
                // and Graph or any other value gives TokenGraph.
                if (!this.HasToken)
                {
                    this.Token = value.Valeur switch
                     {
                         EnumTypeToken.OAuth => new TokenOAuth(),
                         EnumTypeToken.Graph => new TokenGraph(),
                         _ => new TokenGraph()
                     };
                }

                _SetCompteDrive?.Invoke();
                this.UpdateSelectedAPI();
            }
        }

        protected void UpdateSelectedAPI()
        {
            this.OnPropertyChanged(SELECTED_API_MEMBER_NAME);
            this.OnPropertyChanged(SELECTED_API_UNDO_REDO_MEMBER_NAME);
            this.OnPropertyChanged(IS_CAN_AUTHENTIFIER_DRIVE_MEMBER_NAME);
            this.OnPropertyChanged(IS_MODIFICATION_IMPOSSIBLE_MEMBER_NAME);
        }

        /// <summary>
        /// Version undoRedo de <see cref="SelectedAPI"/>.
        /// </summary>
        public NommableValeurVM<EnumTypeToken> SelectedAPIUndoRedo
        {
            get => this.SelectedAPI;
            set
            {
                this.SupprimerTokenExecute();

                this.SelectedAPI = value;
                // Unlike the drive setter, only the command's own condition, a selected drive, is
                // checked before authenticating.
                if (this.AuthentificationCommand.CanExecute(null))
                {
                    this.AuthentificationCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Determine si la liste d'API est visible. La liste devient visible si le drive sélectionné est le drive oneDrive.
        /// </summary>
        public bool IsListeAPIVisible => this.SelectedDriveUndoRedo?.Valeur.TypeDeDrive == EnumTypeDrive.OneDrive && this.SelectedAPIUndoRedo?.Valeur == EnumTypeToken.Graph && !_IsNewModel;

        /// <summary>
        /// Indique si l'authentification est possible. Lorsque le token n'est pas vide on n'authorise pas la reauthentification car il est responsabilité du client de supprimer les tokens refresh comme access.
        /// </summary>
        public virtual bool IsCanAuthentifierDrive => this.Token?.IsVide() ?? true;

        /// <summary>
        /// The drive list is enabled when it holds at least one drive; LibelleListeDrive picks its
        /// text on the same condition.
        /// </summary>
        public bool IsListeDriveEnabled => this.ListeDrive.Count > 0;

        public string LibelleListeDrive
        {
            get
            {
                if (IsListeDriveEnabled)
                {
                    return Traduction.rs_ChoixDrive;
                }
                else
                {
                    return Traduction.rs_AucunCompteOneDriveDispo;
                }
            }
        }

        /// <summary>
        /// True only when the selected drive is a GoogleDrive account.
        /// </summary>
        public bool IsModificationImpossible => (this.SelectedDrive != null && this.SelectedDrive.Valeur.TypeDeDrive == EnumTypeDrive.GoogleDrive);

        #endregion

        #region Commandes

        /// <summary>
        /// The command is created once on first access and can run only while a drive is selected.
        /// </summary>
        public ICommand AuthentificationCommand => _AuthentificationCommand ??= new DelegateCommand(this.AuthentificationExecute, () => this.SelectedDrive != null);
        private ICommand? _AuthentificationCommand;

        /// <summary>
        /// Relies on the command's condition for a non-null SelectedDrive; a cancelled
        /// authentication leaves everything unchanged, a failure is shown to the user, and a
        /// success starts the helper's disconnection without awaiting it, then reports the token
        /// through SetToken.
        /// </summary>
        protected async virtual void AuthentificationExecute()
        {
            DriveRUIHelper lDriveRUIHelper = DriveRUIHelper.Creer(this.SelectedDrive.Valeur.TypeDeDrive, this.Token?.TypeToken, _ConfigurationServeur);
            RetourAvecErreur<TokenBase> lRetour = await lDriveRUIHelper.Authentifier(this.Token, this.SelectedDrive.Valeur, _IsModel);
            if (lRetour.IsAnnuled)
            {
                //Rien
            }
            else if (!lRetour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(lRetour);
            }
            else
            {
                lDriveRUIHelper.DeconnecterAsync();
                this.SetToken();
            }
        }

        public ICommand SupprimerTokenCommand => _SupprimerTokenCommand ??= new DelegateCommand(this.SupprimerTokenExecute);
        private ICommand? _SupprimerTokenCommand;
        /// <summary>
        /// Does nothing when there is no token; otherwise cleans it and notifies the caller and the
        /// bindings.
        /// </summary>
        protected virtual void SupprimerTokenExecute()
        {
            if (this.Token != null)
            {
                this.Token.Clean();
                this.SetToken();
            }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Replaces the drive list while keeping the selection: the current identifier is saved,
        /// the selection is cleared, the list is refilled and its sorted view refreshed, then the
        /// drive with the saved identifier is looked up and selected again.
        /// </summary>
        public void MettreAJourOneDrive(IEnumerable<Drive> oneDrives)
        {
            string? lId = this.SelectedDrive?.Valeur.Identifiant;
            this.SelectedDrive = null;
            this.ListeDrive.Clear();
            this.ListeDrive.AddRange(oneDrives.Select(e => new NommableValeurTraduisibleVM<Drive>(e)));
            _ListeDrivesView.Refresh();
            if (lId != null)
            {
                this.SelectedDrive = this.ListeDrive.GetByNomOrDefault(lId, e => e.Valeur.Identifiant);
            }
            else
            {
                _SetCompteDrive?.Invoke();
            }
            // The list count may have changed, so the enabled flag and its label are raised again.
            this.UpdateHasToken();
        }

        /// <summary>
        /// The caller's callback runs before the notifications, so bindings read the token after
        /// the caller has handled it.
        /// </summary>
        protected void SetToken()
        {
            _SetToken?.Invoke();
            this.UpdateHasToken();
        }

        /// <summary>
        /// Raises the authentication flag and the drive list's label and enabled state.
        /// </summary>
        public void UpdateHasToken()
        {
            this.OnPropertyChanged(IS_CAN_AUTHENTIFIER_DRIVE_MEMBER_NAME);
            this.OnPropertyChanged(LIBELLE_LISTE_DRIVE_MEMBER_NAME);
            this.OnPropertyChanged(IS_LISTE_DRIVE_ENABLED_MEMBER_NAME);
        }

        /// <summary>
        /// Always returns false, so no selection change is cancelled unless a subclass overrides
        /// this.
        /// </summary>
        public virtual bool IsAnnulerSelection(IList nouveauxItems)
        {
            return false;
        }

        #endregion
    }
}
