/*
 * Backs the dialog that adds a licensed user or edits an existing one. The constructor registers
 * validation rules in Regles: nom, prénom and login must be filled in, the login must be unique,
 * the password must pass Check and CheckPassword, and an Active Directory user must pass
 * CheckUtilisateurAD. It then chooses add or edit mode. In edit mode it copies the edited user's
 * values from the wrapper into the properties. Most setters re-check only the rules that read
 * their own value. The licence checkboxes ask LicenceRuleHelper whether they are enabled and what
 * their tooltip is, passing this object as its ILicenceRoles.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyException.FW.Interface;
using IncidentException = MyException.FW.Exception.IncidentException;

internal sealed partial class UtilisateurEditVM : ProprieteVueModeleDCBaseBase, ILicenceRoles
{
    /// <summary>
    /// Seeded with the login of every system account; accounts whose login is null are filtered out
    /// before the list is built.
    /// </summary>
    private readonly RechercheUtilisateurFiltreVM _rechercheCriteres;
    private readonly ObservableCollection<SelectedUtilisateurVM> _utilisateursActiveDirectory;
    private readonly string _titreFenetre;
    private readonly string _libelleBoutonValider;
    /// <summary>
    /// Fixed at construction: true for adding a user, false for editing one.
    /// </summary>
    private readonly bool _isAjoutUtilisateur;
    /// <summary>
    /// True when adding. When editing, true only if the edited user is not an Active Directory
    /// user.
    /// </summary>
    private readonly bool _isModificationPossible;
    /// <summary>
    /// Licences can be changed only when adding a user. Editing an existing user always leaves this
    /// false.
    /// </summary>
    private readonly bool _isModificationLicencesPossible;
    private bool _isAjoutFromActiveDirectory;
    private string _nom;
    private string _prenom;
    private string _email = string.Empty;
    private string _login = string.Empty;
    private string _motDePasseCrypted;
    private string _confirmationCrypted;
    private bool _isLicenceManager;
    private bool _isLicenceViewer;
    private bool _isLicenceCenter;
    private bool _isProjectCreator;
    private ICommand _ajouterUtilisateurAdCommand;
    private ICommand _supprimerUtilisateurCommand;

    private readonly RegleBase _regleNouvelUtilisateurNomRenseigned;
    private readonly RegleBase _regleNouvelUtilisateurPrenomRenseigned;
    private readonly RegleBase _regleNouvelUtilisateurLoginRenseigned;
    private readonly RegleBase _regleNouvelUtilisateurMotDePasseValide;
    private readonly RegleBase _regleLoginUnique;
    private readonly RegleBase _regleUtilisateurAD;
    private bool _isAccepteActiveDirectory;

    /// <summary>
    /// When isAjoutUtilisateur is false, wrap must not be null, because the edit branch reads
    /// wrap.ObjetBinded, wrap.IsAD, wrap.Nom and wrap.Prenom. The steps run in a fixed order: the
    /// default password is set before its rule exists, and the edit-mode values are copied after
    /// every rule exists.
    /// </summary>
    public UtilisateurEditVM(CompteSysteme compteSysteme, PersistanceProjetClient persistanceProjet, bool isAjoutUtilisateur, UtilisateurLicenceVM wrap = null)
    {
        _isAjoutUtilisateur = isAjoutUtilisateur;
        _rechercheCriteres = new RechercheUtilisateurFiltreVM(persistanceProjet, compteSysteme.Utilisateurs.Select(utilisateurSysteme => utilisateurSysteme.Login).Where(s => s != null).ToList());

        _utilisateursActiveDirectory = new ObservableCollection<SelectedUtilisateurVM>();


        // The second delegate is evaluated at each check, so this rule follows
        // IsAjoutFromActiveDirectory. That is why the IsAjoutFromActiveDirectory setter re-runs
        // every rule.
        _regleNouvelUtilisateurNomRenseigned = new RegleStringVide(() => Nom, () => IsAjoutFromActiveDirectory, Traduction.rs_LeNomNePeutPasEtreVide);
        Regles.Add(RegleNouvelUtilisateurNomRenseigned);

        _regleNouvelUtilisateurPrenomRenseigned = new RegleStringVide(() => Prenom, () => IsAjoutFromActiveDirectory, Traduction.rs_LePrenomNePeutPasEtreVide);
        Regles.Add(RegleNouvelUtilisateurPrenomRenseigned);

        // Unlike the name rules, the login rule's second delegate is the constant false, so it
        // never depends on the Active Directory mode.
        _regleNouvelUtilisateurLoginRenseigned = new RegleStringVide(() => Login, () => false, Traduction.rs_LeLoginNePeutPasEtreVide);
        Regles.Add(RegleNouvelUtilisateurLoginRenseigned);

        if (isAjoutUtilisateur)
        {
            // When adding, the new login is compared against the logins of all system accounts.
            _regleLoginUnique = new NomUniqueDansListe(() => Login, compteSysteme.Utilisateurs.Select(user => user.Login), Traduction.rs_UneLicenceEstAssocieLogin);
        }
        else
        {
            // When editing, the comparison list is built by EnumerableHelper.Sauf from all
            // accounts and the edited user's own object wrap.ObjetBinded. It then takes their
            // logins.
            _regleLoginUnique = new NomUniqueDansListe(() => Login, EnumerableHelper.Sauf(compteSysteme.Utilisateurs, wrap.ObjetBinded).Select(user => user.Login), Traduction.rs_UneLicenceEstAssocieLogin);
        }
        Regles.Add(RegleLoginUnique);

        // Mdp par défaut
        MotDePasseCrypted = MyDES.Crypter(string.Empty, Login);
        ConfirmationCrypted = MyDES.Crypter(string.Empty, Login);

        _regleNouvelUtilisateurMotDePasseValide = new RegleLambda(() => Check());
        Regles.Add(RegleNouvelUtilisateurMotDePasseValide);

        RegleBase regleNouvelUtilisateurPasswordLongueurMin = new RegleLambda(() => CheckPassword());
        Regles.Add(regleNouvelUtilisateurPasswordLongueurMin);


        // Only a configured identity provider, meaning any type other than Aucun, allows Active
        // Directory users. This is set before the Active Directory rule is created.
        IsAccepteActiveDirectory = compteSysteme.ConfigurationIdentityProvider.Type != MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun;

        _regleUtilisateurAD = new RegleLambda(() => CheckUtilisateurAD());
        Regles.Add(_regleUtilisateurAD);

        _isModificationLicencesPossible = isAjoutUtilisateur;

        if (isAjoutUtilisateur)
        {
            _isModificationPossible = true;
            _titreFenetre = Traduction.rs_AjouterUneLicenceManuellement;
            _libelleBoutonValider = Traduction.rs_Attribuer;
        }
        else
        {
            // This setter also re-runs every rule in Regles; at this point all rules are already
            // registered.
            IsAjoutFromActiveDirectory = false;

            _isModificationPossible = !wrap.IsAD;

            _titreFenetre = string.Format(Traduction.rs_EditionDuProfilUtilisateurDeXY, wrap.Prenom, wrap.Nom);
            _libelleBoutonValider = Traduction.rs_OK;
            // Each setter here checks only its own rule, if any. The full RegleHelper.Verifier
            // call at the end of the constructor then brings every rule up to date, including
            // those that compare several fields.
            Nom = wrap.ObjetBinded.Nom;
            Prenom = wrap.ObjetBinded.Prenom;
            Email = wrap.ObjetBinded.Email;
            Login = wrap.ObjetBinded.Login;
            IsProjectCreator = wrap.ObjetBinded.IsCreationProjet;
            // Only non-Active Directory users have their stored encrypted password copied into
            // both fields. Active Directory users keep the default set earlier, and the same
            // stored value goes into the confirmation so the two fields start identical.
            if (!wrap.IsAD)
            {
                MotDePasseCrypted = wrap.ObjetBinded.MotDePasseCrypted;
                ConfirmationCrypted = wrap.ObjetBinded.MotDePasseCrypted;
            }
        }

        // Final pass over all rules, so the dialog opens with an accurate error state in both
        // modes.
        RegleHelper.Verifier(Regles);
    }

    public string TitreFenetre { get { return _titreFenetre; } }
    public string LibelleBoutonValider { get { return _libelleBoutonValider; } }
    public bool IsAjoutUtilisateur { get { return _isAjoutUtilisateur; } }
    public bool IsModificationPossible { get { return _isModificationPossible; } }
    public bool IsModificationLicencesPossible { get { return _isModificationLicencesPossible; } }
    public RechercheUtilisateurFiltreVM RechercheUtilisateur { get { return _rechercheCriteres; } }
    public ObservableCollection<SelectedUtilisateurVM> UtilisateursActiveDirectory { get { return _utilisateursActiveDirectory; } }

    private static readonly string IsAjoutFromActiveDirectoryMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsAjoutFromActiveDirectory);
    public bool IsAjoutFromActiveDirectory
    {
        get { return _isAjoutFromActiveDirectory; }
        set
        {
            _isAjoutFromActiveDirectory = value;

            // Every rule is re-checked because both name-required rules read this flag through
            // their delegates.
            RegleHelper.Verifier(Regles);

            OnPropertyChanged(IsAjoutFromActiveDirectoryMember);
        }
    }
    private static readonly string IsAccepteActiveDirectoryMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsAccepteActiveDirectory);
    public bool IsAccepteActiveDirectory
    {
        get { return _isAccepteActiveDirectory; }
        set
        {
            _isAccepteActiveDirectory = value;
            OnPropertyChanged(IsAccepteActiveDirectoryMember);
        }
    }

    private static readonly string NomMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.Nom);
    public string Nom
    {
        get { return _nom; }
        set
        {
            _nom = value;

            // Only the name-required rule is re-checked here, not the whole list.
            _regleNouvelUtilisateurNomRenseigned.Verifier();

            OnPropertyChanged(NomMember);
        }
    }

    private static readonly string PrenomMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.Prenom);
    public string Prenom
    {
        get { return _prenom; }
        set
        {
            _prenom = value;

            _regleNouvelUtilisateurPrenomRenseigned.Verifier();

            OnPropertyChanged(PrenomMember);
        }
    }

    private static readonly string EmailMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.Email);
    public string Email
    {
        get { return _email; }
        set
        {
            _email = value;
            OnPropertyChanged(EmailMember);
        }
    }

    private static readonly string LoginMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.Login);
    public string Login
    {
        get { return _login; }
        set
        {
            _login = value;

            _regleNouvelUtilisateurLoginRenseigned.Verifier();
            // Re-checks both the required rule and the uniqueness rule, since both read Login.
            _regleLoginUnique?.Verifier();

            OnPropertyChanged(LoginMember);
        }
    }

    private static readonly string MotDePasseCryptedMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.MotDePasseCrypted);
    public string MotDePasseCrypted
    {
        get { return _motDePasseCrypted; }
        set
        {
            _motDePasseCrypted = value;

            // The null-conditional lets the constructor assign the default password before this
            // rule is created. Both password setters re-run the same rule, so its result reflects
            // whichever of the two values changed last.
            _regleNouvelUtilisateurMotDePasseValide?.Verifier();

            OnPropertyChanged(MotDePasseCryptedMember);
        }
    }

    private static readonly string ConfirmationCryptedMember = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.ConfirmationCrypted);
    public string ConfirmationCrypted
    {
        get { return _confirmationCrypted; }
        set
        {
            _confirmationCrypted = value;

            // Changing the confirmation re-checks the same rule as changing the password, keeping
            // the pair evaluated together.
            _regleNouvelUtilisateurMotDePasseValide?.Verifier();

            OnPropertyChanged(ConfirmationCryptedMember);
        }
    }

    private static readonly string IsLicenceManagerMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceManager);
    public bool IsLicenceManager
    {
        get { return _isLicenceManager; }
        set
        {
            _isLicenceManager = value;
            OnPropertyChanged(IsLicenceManagerMemberName);
            // Raises the change for the checkbox itself, then calls ImplementAutomaticRefresh. The
            // same sequence follows in the viewer and center setters.
            ImplementAutomaticRefresh();
        }
    }

    private static readonly string IsLicenceManagerEnabledMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceManagerEnabled);
    public bool IsLicenceManagerEnabled
    {
        // Not stored. It is recomputed on every read by LicenceRuleHelper from the roles this
        // object exposes through ILicenceRoles.
        get { return LicenceRuleHelper.LicenceManager(this); }
    }

    private static readonly string LicenceManagerTooltipMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.LicenceManagerTooltip);
    public string LicenceManagerTooltip
    {
        // The same helper, with false as its second argument, returns the tooltip text for the
        // manager licence.
        get { return LicenceRuleHelper.LicenceManager(this, false); }
    }

    private static readonly string IsLicenceViewerMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceViewer);
    public bool IsLicenceViewer
    {
        get { return _isLicenceViewer; }
        set
        {
            _isLicenceViewer = value;
            OnPropertyChanged(IsLicenceViewerMemberName);
            ImplementAutomaticRefresh();
        }
    }

    private static readonly string IsLicenceViewerEnabledMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceViewerEnabled);
    public bool IsLicenceViewerEnabled
    {
        get { return LicenceRuleHelper.LicenceViewer(this); }
    }

    private static readonly string LicenceViewerTooltipMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.LicenceViewerTooltip);
    public string LicenceViewerTooltip
    {
        get { return LicenceRuleHelper.LicenceViewer(this, false); }
    }

    private static readonly string IsLicenceCenterMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceCenter);
    public bool IsLicenceCenter
    {
        get { return _isLicenceCenter; }
        set
        {
            _isLicenceCenter = value;
            OnPropertyChanged(IsLicenceCenterMemberName);
            ImplementAutomaticRefresh();
        }
    }

    private static readonly string IsLicenceCenterEnabledMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsLicenceCenterEnabled);
    public bool IsLicenceCenterEnabled
    {
        get { return LicenceRuleHelper.LicenceCenter(this); }
    }

    private static readonly string LicenceCenterTooltipMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.LicenceCenterTooltip);
    public string LicenceCenterTooltip
    {
        get { return LicenceRuleHelper.LicenceCenter(this, false); }
    }


    private static readonly string IsProjectCreatorMemberName = ReflexionHelper<UtilisateurEditVM>.GetNomMembreAvecAjout(m => m.IsProjectCreator);
    /// <summary>
    /// Unlike the licence flags, this one triggers neither a rule check nor
    /// ImplementAutomaticRefresh; it only raises the change notification.
    /// </summary>
    public bool IsProjectCreator
    {
        get { return _isProjectCreator; }
        set
        {
            _isProjectCreator = value;
            OnPropertyChanged(IsProjectCreatorMemberName);
        }
    }

    public RegleBase RegleNouvelUtilisateurNomRenseigned { get { return _regleNouvelUtilisateurNomRenseigned; } }
    public RegleBase RegleNouvelUtilisateurPrenomRenseigned { get { return _regleNouvelUtilisateurPrenomRenseigned; } }
    public RegleBase RegleNouvelUtilisateurLoginRenseigned { get { return _regleNouvelUtilisateurLoginRenseigned; } }
    public RegleBase RegleNouvelUtilisateurMotDePasseValide { get { return _regleNouvelUtilisateurMotDePasseValide; } }
    public RegleBase RegleLoginUnique { get { return _regleLoginUnique; } }
    public RegleBase RegleUtilisateurAD { get { return _regleUtilisateurAD; } }

    public ICommand AjouterUtilisateurAdCommand
    {
        // Built on first read and cached in the field, so later reads reuse the same instance.
        get { return _ajouterUtilisateurAdCommand ?? (_ajouterUtilisateurAdCommand = new DelegateCommand(AjouterUtilisateurAd)); }
    }

    public ICommand SupprimerUtilisateurCommand
    {
        // The generic command passes its parameter to SupprimerUtilisateur as a
        // SelectedUtilisateurVM.
        get { return _supprimerUtilisateurCommand ?? (_supprimerUtilisateurCommand = new DelegateCommand<SelectedUtilisateurVM>(SupprimerUtilisateur)); }
    }

    protected override void Appliquer()
    {
    }
}
