/*
 * Represents a single user in a selection view. It is built from identity-provider data, from an
 * existing Utilisateur, or from a licence DTO in three variants. Every constructor copies login,
 * first name, email and active state. They differ in the identifier given to the base (SID or
 * licence Id as text), the provider flag, whether an InfoUtilisateurIdentityProvider is kept, and
 * the licence id, where -1 means none. AffecterInformationsUtilisateurIdentityProvider writes
 * these values onto a Utilisateur, and the lookup and creation overrides build on it with
 * GestionUtilisateurs and a Projet.
 */
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Noeud.Classe;
using MyKernel.BI.Securite.Classe;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.RUI.VueModele;

[DebuggerDisplay("Nom = {Nom}")]
public sealed class SelectedUtilisateurVM : SelectedUtilisateurBaseVM
{
    #region Attributs privés
    private readonly InfoUtilisateurIdentityProvider? _infoUtilisateurIdentityProvider;
    private readonly string? _login;
    private readonly string? _prenom;
    private readonly string? _email;
    private readonly bool _isActif;
    /// <summary>
    /// Set to -1 only by the identity-provider constructor;
    /// AffecterInformationsUtilisateurIdentityProvider treats -1 as "leave the target's licence id
    /// alone".
    /// </summary>
    private readonly int _idUtilisateurLicence;
    #endregion

    #region Propriétés
    public InfoUtilisateurIdentityProvider? InfoUtilisateurIdentityProvider => _infoUtilisateurIdentityProvider;

    public string? Login => _login;

    public string? Prenom => _prenom;

    public string? Email => _email;

    public bool IsActif => _isActif;

    public int IdUserLicence => _idUtilisateurLicence;
    #endregion

    #region Constructeur
    /// <summary>
    /// Always flagged as coming from the identity provider, with the SID as Identifiant.
    /// </summary>
    internal SelectedUtilisateurVM(InfoUtilisateurIdentityProvider infoUtilisateur) : base(true, infoUtilisateur.Nom, infoUtilisateur.Sid)
    {
        _infoUtilisateurIdentityProvider = infoUtilisateur;
        _login = infoUtilisateur.Login;
        _prenom = infoUtilisateur.Prenom;
        _email = infoUtilisateur.Email;
        _isActif = infoUtilisateur.IsActif;
        _idUtilisateurLicence = -1;
    }

    /// <summary>
    /// The stored user's IsAD becomes the provider flag, and no provider info is kept.
    /// </summary>
    internal SelectedUtilisateurVM(Utilisateur utilisateur) : base(utilisateur.IsAD, utilisateur.NomUtilisateur, utilisateur.Identifiant)
    {
        _infoUtilisateurIdentityProvider = null;
        _login = utilisateur.Login;
        _prenom = utilisateur.Prenom;
        _email = utilisateur.Email;
        _isActif = utilisateur.IsActif;
        _idUtilisateurLicence = utilisateur.IdUtilisateurLicence;
    }

    /// <summary>
    /// The provider flag comes from isFromSecurity, while provider info is always rebuilt from the
    /// DTO itself.
    /// </summary>
    internal SelectedUtilisateurVM(UserLicenceDTO utilisateurLicenceDTO, bool isFromSecurity) : base(isFromSecurity, utilisateurLicenceDTO.Nom, utilisateurLicenceDTO.Sid)
    {
        _login = utilisateurLicenceDTO.Login;
        _prenom = utilisateurLicenceDTO.Prenom;
        _email = utilisateurLicenceDTO.Email;
        _isActif = utilisateurLicenceDTO.IsActive;

        // Keeps only groups with IsRunnyGroupe set, keyed by Sid; ToDictionary throws if two kept
        // groups share a Sid. Example: groups A (true), B (false), C (true) give a dictionary with
        // A and C.
        var groupesDic = utilisateurLicenceDTO.Groupes.Where(_ => _.IsRunnyGroupe).Select(_ => new InfoGroupeIdentityProvider { Sid = _.Sid, Nom = _.Nom }).ToDictionary(_ => _.Sid);

        _infoUtilisateurIdentityProvider = new InfoUtilisateurIdentityProvider
        {
            Login = utilisateurLicenceDTO.Login,
            Nom = utilisateurLicenceDTO.Nom,
            Prenom = utilisateurLicenceDTO.Prenom,
            Sid = utilisateurLicenceDTO.Sid,
            Email = utilisateurLicenceDTO.Email,
            IsActif = utilisateurLicenceDTO.IsActive,
            Groupes = new ConcurrentDictionary<string, InfoGroupeIdentityProvider>(groupesDic)
        };

        _idUtilisateurLicence = utilisateurLicenceDTO.Id;
    }

    /// <summary>
    /// The provider flag is true exactly when provider info is passed in, and that info is stored
    /// as given.
    /// </summary>
    internal SelectedUtilisateurVM(UserLicenceDTO utilisateurLicenceDTO, InfoUtilisateurIdentityProvider? infoUtilisateurIdentityProvider) : base(infoUtilisateurIdentityProvider is not null, utilisateurLicenceDTO.Nom, utilisateurLicenceDTO.Sid)
    {
        _login = utilisateurLicenceDTO.Login;
        _prenom = utilisateurLicenceDTO.Prenom;
        _email = utilisateurLicenceDTO.Email;
        _isActif = utilisateurLicenceDTO.IsActive;

        _idUtilisateurLicence = utilisateurLicenceDTO.Id;
        _infoUtilisateurIdentityProvider = infoUtilisateurIdentityProvider;
    }

    /// <summary>
    /// Not flagged as from the provider; the licence Id converted to text becomes Identifiant, so
    /// Id 42 gives "42".
    /// </summary>
    internal SelectedUtilisateurVM(UserLicenceDTO utilisateurLicenceDTO) : base(false, utilisateurLicenceDTO.Nom, utilisateurLicenceDTO.Id.ToString())
    {
        _login = utilisateurLicenceDTO.Login;
        _prenom = utilisateurLicenceDTO.Prenom;
        _email = utilisateurLicenceDTO.Email;
        _isActif = utilisateurLicenceDTO.IsActive;

        _infoUtilisateurIdentityProvider = null;

        _idUtilisateurLicence = utilisateurLicenceDTO.Id;
    }
    #endregion

    public override void AffecterInformationsUtilisateurIdentityProvider(UtilisateurBase utilisateurBase)
    {
        if (utilisateurBase is not Utilisateur utilisateur) return;

        // Name, first name, login and email are overwritten on every call, whatever their current
        // values.
        utilisateur.NomUtilisateur = Nom;
        utilisateur.Prenom = Prenom!;
        utilisateur.Login = Login!;
        utilisateur.Email = Email!;
        
        // Sid is written only for provider users; otherwise the target keeps its own Sid.
        if (IsFromIdentityProvider)
        {
            utilisateur.Sid = Identifiant;
        }

        utilisateur.IsActif = IsActif;
        // Example: a selection built from InfoUtilisateurIdentityProvider has IdUserLicence -1, so
        // the target's existing licence id is not replaced.
        if (IdUserLicence is not -1)
        {
            utilisateur.IdUtilisateurLicence = IdUserLicence;
        }
    }

    public override UtilisateurBase? GetUtilisateurBaseDeGestionUtilisateurSiExiste(GestionUtilisateurs gestionUtilisateurs) => gestionUtilisateurs.GetUtilisateurByIdentifiant(Identifiant);

    public override UtilisateurBase GenererNouvelUtilisateurBaseIdentityProviderFromSelection(Projet projet)
    {
        // The new user is created against the project's own GestionUtilisateurs, then filled from
        // this selection.
        var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs);

        AffecterInformationsUtilisateurIdentityProvider(utilisateur);

        return utilisateur;
    }
}
