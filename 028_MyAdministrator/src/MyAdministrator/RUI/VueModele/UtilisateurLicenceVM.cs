/*
 * Wraps a UtilisateurSysteme so a licence administration view can show and edit one user: identity
 * fields, lock and active flags, and three licence toggles for Manager, Viewer and Center. Each
 * licence flag is read from whether the user belongs to a group matching a CategorieSysteme. That
 * category is built from the licence type item currently selected in the SerialisationDC. A toggle
 * first flips the flag, then asks the service to add or remove the user in that group, re-reads
 * membership from the model and notifies the data context. The constructor calls UpdateLicences,
 * so the flags match the model from the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Views;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Implements ILicenceRoles and IUtilisateurLicence over the bound model; LicenceRuleHelper
    /// receives this instance to decide whether each licence toggle is allowed.
    /// </summary>
    public sealed class UtilisateurLicenceVM : VueModeleBase<UtilisateurSysteme>, ILicenceRoles, IUtilisateurLicence
    {
        #region Fieds

        /// <summary>
        /// Service client used for every server call here: locking, activation, group assignment,
        /// and the sessions window.
        /// </summary>
        private readonly ServiceSerialisationClient _connector;
        /// <summary>
        /// Account whose Groupes list is searched for the group that grants a licence when one is
        /// toggled.
        /// </summary>
        private readonly CompteSysteme _compte;
        /// <summary>
        /// Supplies the selected licence type items read by GetCategorieEdition, and is told
        /// through OnDataChanged after each licence toggle.
        /// </summary>
        private readonly SerialisationDC _dc;
        #endregion

        #region Constructors

        /// <summary>
        /// The fields are assigned before UpdateLicences runs because GetCategorieEdition reads
        /// _dc; the licence setters therefore already raise change notifications during
        /// construction.
        /// </summary>
        internal UtilisateurLicenceVM(ServiceSerialisationClient connector, UtilisateurSysteme utilisateur, CompteSysteme compte, SerialisationDC dc) : base(utilisateur)
        {
            _connector = connector;
            _compte = compte;
            _dc = dc;
            UpdateLicences();
        }

        #endregion

        #region Members
        #region Id
        public int Id
        {
            get { return ObjetBinded.Id; }
        }

        #endregion

        #region Nom

        /// <summary>
        /// Cached member name passed to OnPropertyChanged; the other *PropertyName fields below
        /// follow the same pattern for their properties.
        /// </summary>
        internal static readonly string nomPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.Nom);

        public string Nom
        {
            get { return ObjetBinded.Nom; }
            set
            {
                ObjetBinded.Nom = value;
                OnPropertyChanged(nomPropertyName);
            }
        }
        #endregion

        #region Prenom
        private static readonly string PrenomPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.Prenom);

        public string Prenom
        {
            get { return ObjetBinded.Prenom; }
            set
            {
                ObjetBinded.Prenom = value;
                OnPropertyChanged(PrenomPropertyName);
            }
        }

        #endregion

        #region Email

        private static readonly string EmailPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.Email);

        public string Email
        {
            get { return ObjetBinded.Email; }
            set
            {
                ObjetBinded.Email = value;
                OnPropertyChanged(EmailPropertyName);
            }
        }
        #endregion

        #region Login
        private static readonly string LoginPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.Login);

        public string Login
        {
            get { return ObjetBinded.Login; }
            set
            {
                ObjetBinded.Login = value;
                OnPropertyChanged(LoginPropertyName);
            }
        }
        #endregion

        #region IsAD

        private static readonly string IsADPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsAD);

        public bool IsAD
        {
            get { return ObjetBinded.IsAD; }
            set
            {
                ObjetBinded.IsAD = value;
                OnPropertyChanged(IsADPropertyName);
            }
        }

        #endregion

        #region Sid

        /// <summary>
        /// Unlike the neighbouring properties, the setter writes to the model without raising a
        /// change notification.
        /// </summary>
        public string Sid
        {
            get { return ObjetBinded.Sid; }
            set { ObjetBinded.Sid = value; }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Builds the category used for every licence lookup. The users' licence type item is taken
        /// first; the AD groups item is used only when no users item is selected and the selected
        /// account item is GroupesAD. IsRent, Inside and InsideEditorKey are copied, but the
        /// requested licence replaces the item's own. So one selection yields three categories
        /// differing only by licence; for example, an item with IsRent true asked for Viewer gives
        /// CategorieSysteme(true, Viewer, Inside, InsideEditorKey).
        /// </summary>
        private CategorieSysteme GetCategorieEdition(EnumLicence licence)
        {
            CategorieSysteme item = null;
            // The null-conditional access leaves item null when _dc is null, just as when nothing
            // is selected.
            if (_dc?.SelectedTypeLicenceItemUtilisateurs != null)
                item = _dc.SelectedTypeLicenceItemUtilisateurs.Valeur;
            else if (_dc?.SelectedCompteItem == EnumAdministratorCompteItem.GroupesAD)
            {
                if (_dc?.SelectedTypeLicenceItemGroupesAD != null)
                    item = _dc.SelectedTypeLicenceItemGroupesAD.Valeur;
            }

            // With no selection the method returns null, and callers pass that null on to the
            // model's group methods.
            if (item == null)
                return null;

            return new CategorieSysteme(item.IsRent, licence, item.Inside, item.InsideEditorKey);
        }

        #endregion

        #region Licence Manager
        private bool _isLm;

        private static readonly string IsLmPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceManager);

        /// <summary>
        /// Backed by a field rather than by the model so a click can flip it before the service
        /// answers. The value notification is raised only on change, but the desynchro and enabled
        /// notifications are raised on every assignment, because the model's membership can differ
        /// even when the flag does not.
        /// </summary>
        public bool IsLicenceManager
        {
            get { return _isLm; }
            private set
            {
                if (_isLm != value)
                {
                    _isLm = value;
                    OnPropertyChanged(IsLmPropertyName);
                }
                OnPropertyChanged(IsLmDesynchroPropertyName);
                OnIsEnabledChanged();
            }
        }

        private static readonly string IsLmDesynchroPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceManagerDesynchro);

        /// <summary>
        /// Computed from the model on each read, with no cached value; the setter of
        /// IsLicenceManager is what prompts the view to re-read it.
        /// </summary>
        public bool IsLicenceManagerDesynchro
        {
            get { return ObjetBinded.IsLicenceDesynchro(GetCategorieEdition(EnumLicence.Manager)); }
        }

        private bool HasGroupADManager()
        {
            return ObjetBinded.HasGroupeADOf(GetCategorieEdition(EnumLicence.Manager));
        }

        private static readonly string IsLmEnabledPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceManagerEnabled);

        /// <summary>
        /// True only when the rule helper allows the Manager licence, the user is not locked, and
        /// the licence is not held through an AD group; a licence that comes from AD cannot be
        /// toggled here.
        /// </summary>
        public bool IsLicenceManagerEnabled
        {
            get { return LicenceRuleHelper.LicenceManager(this) && !IsBloqued && !HasGroupADManager(); }
        }

        /// <summary>
        /// An AD group grant takes priority and lists the granting groups. Otherwise a locked user
        /// gets the locked message, and any other user gets the rule helper's text overload, called
        /// with false.
        /// </summary>
        public string LicenceManagerTooltip
        {
            get
            {
                if (HasGroupADManager())
                {
                    return BuildGraoupsADToolTip(ObjetBinded.Groupes.Where(HasGroupADManager));
                }
                return IsBloqued ? Traduction.rs_CetUtilisateurEstBloqued : LicenceRuleHelper.LicenceManager(this, false);
            }
        }

        /// <summary>
        /// Per-group predicate for the Where in the tooltip; it rebuilds the category for each
        /// group it tests.
        /// </summary>
        private bool HasGroupADManager(GroupeSysteme groupe)
        {
            return groupe.IsAD && groupe.IsGroupeOf(GetCategorieEdition(EnumLicence.Manager));
        }

        private ICommand _lmCommand;

        public ICommand LicenceManagerCommand
        {
            get { return _lmCommand ?? (_lmCommand = new DelegateCommand(ExecuteLmCommand, CanExecuteLmCommand)); }
        }

        /// <summary>
        /// Flips the flag at once so the view reacts to the click, then awaits the group change.
        /// Afterwards the flag is reset from model membership rather than from the requested value,
        /// so a failed call ends with the flag matching the model. The error is shown only after
        /// the data context has been notified.
        /// </summary>
        private async void ExecuteLmCommand()
        {
            IsLicenceManager = !IsLicenceManager;
            RetourAvecErreur retour = await UpdateAccesLicence(EnumLicence.Manager, IsLicenceManager);
            IsLicenceManager = ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Manager));
            _dc.OnDataChanged();
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour);
        }

        private bool CanExecuteLmCommand()
        {
            return IsLicenceManagerEnabled;
        }

        #endregion

        #region Licence Viewer
        /// <summary>
        /// Viewer state, managed the same way as the Manager block above.
        /// </summary>
        private bool _isLv;
        private static readonly string IsLevPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceViewer);

        public bool IsLicenceViewer
        {
            get { return _isLv; }
            private set
            {
                if (_isLv != value)
                {
                    _isLv = value;
                    OnPropertyChanged(IsLevPropertyName);
                }
                OnPropertyChanged(IsLevDesynchroPropertyName);
                OnIsEnabledChanged();
            }
        }

        private static readonly string IsLevDesynchroPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceViewerDesynchro);

        public bool IsLicenceViewerDesynchro
        {
            get { return ObjetBinded.IsLicenceDesynchro(GetCategorieEdition(EnumLicence.Viewer)); }
        }

        private bool HasGroupADViewer()
        {
            return ObjetBinded.HasGroupeADOf(GetCategorieEdition(EnumLicence.Viewer));
        }

        private static readonly string IsLevEnabledPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceViewerEnabled);

        /// <summary>
        /// Same three conditions as the Manager enabled flag, applied to the Viewer category.
        /// </summary>
        public bool IsLicenceViewerEnabled
        {
            get { return LicenceRuleHelper.LicenceViewer(this) && !IsBloqued && !HasGroupADViewer(); }

        }

        public string LicenceViewerTooltip
        {
            get
            {
                if (HasGroupADViewer())
                {
                    return BuildGraoupsADToolTip(ObjetBinded.Groupes.Where(HasGroupADViewer));
                }
                return IsBloqued ? Traduction.rs_CetUtilisateurEstBloqued : LicenceRuleHelper.LicenceViewer(this, false);
            }
        }

        private bool HasGroupADViewer(GroupeSysteme groupe)
        {
            return groupe.IsAD && groupe.IsGroupeOf(GetCategorieEdition(EnumLicence.Viewer));
        }

        private ICommand _lvCommand;

        public ICommand LicenceViewerCommand
        {
            get { return _lvCommand ?? (_lvCommand = new DelegateCommand(ExecuteLvCommand, CanExecuteLvCommand)); }
        }

        /// <summary>
        /// Same optimistic flip, await, re-read, notify and error sequence as ExecuteLmCommand, for
        /// the Viewer licence.
        /// </summary>
        private async void ExecuteLvCommand()
        {
            IsLicenceViewer = !IsLicenceViewer;
            RetourAvecErreur retour = await UpdateAccesLicence(EnumLicence.Viewer, IsLicenceViewer);
            IsLicenceViewer = ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Viewer));
            _dc.OnDataChanged();
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour);
        }

        private bool CanExecuteLvCommand()
        {
            return IsLicenceViewerEnabled;
        }

        #endregion

        #region Licence Center
        /// <summary>
        /// Center state, managed the same way as the Manager block above.
        /// </summary>
        private bool _isLc;
        private static readonly string IsLcPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceCenter);

        public bool IsLicenceCenter
        {
            get { return _isLc; }
            private set
            {
                if (_isLc != value)
                {
                    _isLc = value;
                    OnPropertyChanged(IsLcPropertyName);
                }
                OnPropertyChanged(IsLcDesynchroPropertyName);
                OnIsEnabledChanged();
            }
        }


        private static readonly string IsLcDesynchroPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceCenterDesynchro);

        public bool IsLicenceCenterDesynchro
        {
            get { return ObjetBinded.IsLicenceDesynchro(GetCategorieEdition(EnumLicence.Center)); }
        }

        private bool HasGroupADCenter()
        {
            return ObjetBinded.HasGroupeADOf(GetCategorieEdition(EnumLicence.Center));
        }

        private static readonly string IsLcEnabledPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsLicenceCenterEnabled);

        public bool IsLicenceCenterEnabled
        {
            get { return LicenceRuleHelper.LicenceCenter(this) && !IsBloqued && !HasGroupADCenter(); }
        }

        public string LicenceCenterTooltip
        {
            get
            {
                if (HasGroupADCenter())
                {
                    return BuildGraoupsADToolTip(ObjetBinded.Groupes.Where(HasGroupADCenter));
                }
                return IsBloqued ? Traduction.rs_CetUtilisateurEstBloqued : LicenceRuleHelper.LicenceCenter(this, false);
            }
        }

        private bool HasGroupADCenter(GroupeSysteme groupe)
        {
            return groupe.IsAD && groupe.IsGroupeOf(GetCategorieEdition(EnumLicence.Center));
        }

        private ICommand _lcCommand;

        public ICommand LicenceCenterCommand
        {
            get { return _lcCommand ?? (_lcCommand = new DelegateCommand(ExecuteLcCommand, CanExecuteLcCommand)); }
        }


        /// <summary>
        /// Same sequence as ExecuteLmCommand for the Center licence; unlike the Viewer flag,
        /// UpdateLicences never links Center to Manager.
        /// </summary>
        private async void ExecuteLcCommand()
        {
            IsLicenceCenter = !IsLicenceCenter;
            RetourAvecErreur retour = await UpdateAccesLicence(EnumLicence.Center, IsLicenceCenter);
            IsLicenceCenter = ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Center));
            _dc.OnDataChanged();
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour);
        }

        private bool CanExecuteLcCommand()
        {
            return IsLicenceCenterEnabled;
        }

        #endregion

        #region IsBloqued
        private static readonly string IsBloquedPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsBloqued);

        /// <summary>
        /// The setter calls the service synchronously and updates the model only when the call
        /// succeeds. The change notification is raised in both cases, so a bound control falls back
        /// to the model value after a failure. All enabled flags are refreshed because each one
        /// requires the user to be unlocked.
        /// </summary>
        public bool IsBloqued
        {
            get { return ObjetBinded.IsLocked; }
            set
            {
                RetourAvecErreur retour = _connector.BloquerUtilisateur(ObjetBinded, value);
                if (retour.IsOperationReussie)
                    ObjetBinded.IsLocked = value;
                else
                {
                    Prompt.ShowRetourAvecErreur(retour);
                }
                OnPropertyChanged(IsBloquedPropertyName);
                OnIsEnabledChanged();
            }
        }

        #endregion

        #region IsActif

        private static readonly string IsActifPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsActif);

        /// <summary>
        /// Same success-gated pattern as IsBloqued, but the enabled flags are not refreshed since
        /// none of them read IsActif.
        /// </summary>
        public bool IsActif
        {
            get { return ObjetBinded.IsActif; }
            set
            {
                RetourAvecErreur retour = _connector.ModifierIsActifUtilisateur(ObjetBinded, value);
                if (retour.IsOperationReussie)
                    ObjetBinded.IsActif = value;
                else
                {
                    Prompt.ShowRetourAvecErreur(retour);
                }
                OnPropertyChanged(IsActifPropertyName);
            }
        }

        #endregion

        #region IsCreationProjet

        private static readonly string IsCreationProjetPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.IsCreationProjet);

        /// <summary>
        /// Changes only the local model; no service call is made here.
        /// </summary>
        public bool IsCreationProjet
        {
            get { return ObjetBinded.IsCreationProjet; }
            set
            {
                ObjetBinded.IsCreationProjet = value;
                OnPropertyChanged(IsCreationProjetPropertyName);
            }
        }

        #endregion

        #region LibelleVoirSessionLicences

        private static readonly string LibelleVoirSessionLicencesPropertyName = ReflexionHelper<UtilisateurLicenceVM>.GetNomMembreAvecAjout(x => x.LibelleVoirSessionLicences);

        /// <summary>
        /// Label built from the session count: 0 gives the "none configured" text, 1 gives "1 "
        /// plus the singular text, and any other count, such as 3, gives "3 " plus the plural text.
        /// </summary>
        public string LibelleVoirSessionLicences
        {
            get
            {
                int nb = ObjetBinded.Sessions.Count;
                if (nb == 0)
                    return Traduction.rs_AucunPosteConfigured;
                if (nb == 1)
                    return nb + @" " + Traduction.rs_PosteConfigured;

                return nb + @" " + Traduction.rs_PostesConfigureds;
            }
        }

        private ICommand _voirSessionLicencesCommand;

        public ICommand VoirSessionLicencesCommand
        {
            get { return _voirSessionLicencesCommand ?? (_voirSessionLicencesCommand = new DelegateCommand(ExecuteVoirSessionLicencesCommand, CanExecuteVoirSessionLicencesCommand)); }
        }

        private bool CanExecuteVoirSessionLicencesCommand()
        {
            return true;
        }

        /// <summary>
        /// The sessions window gets the same model and connector. The label notification is raised
        /// after ShowWindow returns, so a changed session count is shown again.
        /// </summary>
        private void ExecuteVoirSessionLicencesCommand()
        {
            SessionLicencesViewModel vueModele = new SessionLicencesViewModel(ObjetBinded, _connector);

            WindowManager.ShowWindow(new SessionLicencesWindow(vueModele), vueModele, true, true);
            OnPropertyChanged(LibelleVoirSessionLicencesPropertyName);
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Produces the header, a newline, the group names joined by newlines, then
        /// Environment.NewLine and the AD explanation. For groups A and B this gives header\nA\nB
        /// followed by the explanation. Aggregate without a seed throws on an empty sequence, so it
        /// must be given at least one group; the tooltips call it only after the matching
        /// HasGroupAD check is true.
        /// </summary>
        private static string BuildGraoupsADToolTip(IEnumerable<GroupeSysteme> groupes)
        {
            return string.Format("{0}\n{1}",
                Traduction.rs_GroupesIdentityProvider, groupes.Select(g => g.Nom).Aggregate((current, next) => current + "\n" + next))
                + Environment.NewLine + Traduction.rs_ToolTipLicenceUserGroupeAD;
        }

        /// <summary>
        /// Finds, among the account's groups, the one matching the licence category, then lets the
        /// import helper add the user to it or remove the user, depending on isEnabled.
        /// </summary>
        private async Task<RetourAvecErreur> UpdateAccesLicence(EnumLicence licence, bool isEnabled)
        {
            GroupeSysteme groupeSysteme = GroupeSystemeHelper.GetGroupeSysteme(_compte.Groupes, GetCategorieEdition(licence));
            return await ImportGroupeLicenceHelper.AffecterGroupeEtUtilisateur(_connector, isEnabled, groupeSysteme, ObjetBinded);
        }

        /// <summary>
        /// Gives callers of the interfaces direct access to the wrapped model.
        /// </summary>
        public UtilisateurSysteme GetUtilisateurSysteme()
        {
            return ObjetBinded;
        }

        /// <summary>
        /// Recomputes all three flags from model membership under the current selection. Manager
        /// takes precedence over Viewer: a user in both the Manager and Viewer groups ends with
        /// IsLicenceManager true and IsLicenceViewer false. Center is independent of both.
        /// </summary>
        public void UpdateLicences()
        {
            bool isLm = ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Manager));
            IsLicenceManager = isLm;
            IsLicenceCenter = ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Center));
            IsLicenceViewer = !isLm && ObjetBinded.HasGroupeOf(GetCategorieEdition(EnumLicence.Viewer));
        }

        /// <summary>
        /// Raised together after any licence flag or lock change, since each enabled getter reads
        /// IsBloqued and the rule helper receives this whole view model.
        /// </summary>
        private void OnIsEnabledChanged()
        {
            OnPropertyChanged(IsLmEnabledPropertyName);
            OnPropertyChanged(IsLevEnabledPropertyName);
            OnPropertyChanged(IsLcEnabledPropertyName);
        }
        #endregion
    }
}
