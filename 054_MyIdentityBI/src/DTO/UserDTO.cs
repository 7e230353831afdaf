/*
 * Mutable account record holding identity, login, a stored password value, AD data, an active flag
 * and a category list. Each public property reads and writes a private field, and the [DataMember]
 * attributes sit on those fields and give them English names. The three nullable flags can stay
 * null, a state distinct from false.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO;

public sealed class UserDTO
{
    #region Members

    [DataMember(Name = "IdAccount")]
    private int _idCompte;

    [DataMember(Name = "LastName")]
    private string _nom;

    [DataMember(Name = "FirstName")]
    private string _prenom;

    [DataMember(Name = "Email")]
    private string _email;

    [DataMember(Name = "Login")]
    private string _login;

    /// <summary>
    /// Holds the value exactly as given; this class does no encryption or checking.
    /// </summary>
    [DataMember(Name = "Password")]
    private string _motDePasseCrypted;

    [DataMember(Name = "IsProjectCreator")]
    private bool? _isProjectCreator;

    [DataMember(Name = "IsAD")]
    private bool? _isAD;

    [DataMember(Name = "SID")]
    private string _sid;

    [DataMember(Name = "IsActive")]
    private bool? _isActif;

    [DataMember(Name = "Categories")]
    private readonly List<CategorieUserDTO> _categorieUser;

    #endregion

    #region Constructors

    /// <summary>
    /// Keeps the caller's list reference rather than a copy, so later changes on either side show
    /// in Categories, and a null argument leaves Categories null. The Id property is not set here.
    /// </summary>
    public UserDTO(int idCompte, string nom, string prenom, string email, string login, string motDePasseCrypted, bool? isProjectCreator, bool? isAD, string sid, bool? isActif, List<CategorieUserDTO> categories)
    {
        IdCompte = idCompte;
        Nom = nom;
        Prenom = prenom;
        Email = email;
        Login = login;
        MotDePasseCrypted = motDePasseCrypted;
        IsProjectCreator = isProjectCreator;
        IsAD = isAD;
        Sid = sid;
        IsActif = isActif;
        _categorieUser = categories;
    }

    /// <summary>The stored user's id (057 SQLiteLicenceHelper finds the user to update by it).</summary>
    public int Id { get; set; }

    /// <summary>
    /// Only Categories is initialised, to an empty list; the other fields keep their defaults of
    /// zero and null.
    /// </summary>
    public UserDTO()
    {
        _categorieUser = new List<CategorieUserDTO>();
    }

    #endregion

    #region Members properties

    public int IdCompte
    {
        get => _idCompte;
        set => _idCompte = value;
    }

    public string Nom
    {
        get => _nom;
        set => _nom = value;
    }

    public string Prenom
    {
        get => _prenom;
        set => _prenom = value;
    }

    public string Email
    {
        get => _email;
        set => _email = value;
    }

    public string Login
    {
        get => _login;
        set => _login = value;
    }

    public string MotDePasseCrypted
    {
        get => _motDePasseCrypted;
        set => _motDePasseCrypted = value;
    }

    public bool? IsProjectCreator
    {
        get => _isProjectCreator;
        set => _isProjectCreator = value;
    }

    public bool? IsAD
    {
        get => _isAD;
        set => _isAD = value;
    }

    public string Sid
    {
        get => _sid;
        set => _sid = value;
    }

    public bool? IsActif
    {
        get => _isActif;
        set => _isActif = value;
    }

    /// <summary>
    /// There is no setter, so the list cannot be replaced, but callers may add or remove items in
    /// place.
    /// </summary>
    public List<CategorieUserDTO> Categories => _categorieUser;

    #endregion
}
