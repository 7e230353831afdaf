/*
 * Licence user data is split into an abstract base and a sealed subclass. The base holds the id,
 * name, AD flag and SID. The subclass adds the account id, login, first name, email, password
 * value, state flags, evaluation end date, and lists of groups, sessions and categories. Both
 * contracts set IsReference, so DataContractSerializer writes a shared instance once and refers
 * back to it, which also lets cyclic graphs serialize. Wire names sometimes differ from property
 * names; for example, IdCompte travels as AccountId and Nom as Name.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO;

[DataContract(Name = "UserLicenceBase", Namespace = "TelbeZa.DataContract", IsReference = true)]
public abstract class UserLicenceBaseDTOBase
{
    #region Members

    private int _id;
    private string _nom;
    private bool _isAD;
    private string _sid;

    #endregion

    #region Constructors

    /// <summary>
    /// This constructor is protected on an abstract class, so instances come only through
    /// subclasses such as UserLicenceDTO.
    /// </summary>
    protected UserLicenceBaseDTOBase() { }

    #endregion

    #region Members properties
    [DataMember(Name = "Id")]
    public int Id
    {
        get => _id;
        set => _id = value;
    }

    [DataMember(Name = "Name")]
    public string Nom
    {
        get => _nom;
        set => _nom = value;
    }

    [DataMember(Name = "IsAD")]
    public bool IsAD
    {
        get => _isAD;
        set => _isAD = value;
    }

    [DataMember(Name = "Sid")]
    public string Sid
    {
        get => _sid;
        set => _sid = value;
    }

    #endregion
}

[DataContract(Name = "UserLicence", Namespace = "TelbeZa.DataContract", IsReference = true)]
public sealed partial class UserLicenceDTO:UserLicenceBaseDTOBase
{
    #region Members

    private int _idCompte;
    private string _login;
    private string _prenom;
    private string _email;
    private string _motDePasseCrypted;
    /// <summary>
    /// Plain bool here, unlike the nullable IsProjectCreator of UserDTO, so an absent value reads
    /// as false.
    /// </summary>
    private bool _isProjectCreator;
    private bool _isActive;
    private bool _isLocked;
    private DateTime? _endEvaluationDate;
    private List<GroupeLicenceDTO> _groupes;
    private List<SessionDTO> _sessions;
    private List<CategorieUserLicenceDTO> _categories;

    #endregion
        
    #region Constructors

    /// <summary>
    /// DataContractSerializer does not run this constructor when deserializing, so a payload
    /// without Groups, Sessions or Categories leaves that list null.
    /// </summary>
    public UserLicenceDTO()
    {
        Groupes = new List<GroupeLicenceDTO>();
        Sessions = new List<SessionDTO>();
        Categories = new List<CategorieUserLicenceDTO>();
    }
    #endregion

    #region Members properties

    [DataMember(Name = "AccountId")]
    public int IdCompte
    {
        get => _idCompte;
        set => _idCompte = value;
    }

    [DataMember(Name = "Login")]
    public string Login
    {
        get => _login;
        set => _login = value;
    }

    [DataMember(Name = "Firstname")]
    public string Prenom
    {
        get => _prenom;
        set => _prenom = value;
    }

    [DataMember(Name = "Email")]
    public string Email
    {
        get => _email;
        set => _email = value;
    }

    [DataMember(Name = "Password")]
    public string MotDePasseCrypted
    {
        get => _motDePasseCrypted;
        set => _motDePasseCrypted = value;
    }

    [DataMember(Name = "IsProjectCreator")]
    public bool IsProjectCreator
    {
        get => _isProjectCreator;
        set => _isProjectCreator = value;
    }

    [DataMember(Name = "IsActive")]
    public bool IsActive
    {
        get => _isActive;
        set => _isActive = value;
    }

    [DataMember(Name = "IsLocked")]
    public bool IsLocked
    {
        get => _isLocked;
        set => _isLocked = value;
    }

    /// <summary>
    /// Null when no evaluation end date is recorded.
    /// </summary>
    [DataMember(Name = "EndEvaluationDate")]
    public DateTime? EndEvaluationDate
    {
        get => _endEvaluationDate;
        set => _endEvaluationDate = value;
    }

    /// <summary>
    /// These list setters accept any list, including null, and replace the whole reference, so code
    /// reading Groupes, Sessions or Categories cannot rely on a non-null list.
    /// </summary>
    [DataMember(Name = "Groups")]
    public List<GroupeLicenceDTO> Groupes
    {
        get => _groupes;
        set => _groupes = value;
    }

    [DataMember(Name = "Sessions")]
    public List<SessionDTO> Sessions
    {
        get => _sessions;
        set => _sessions = value;
    }

    [DataMember(Name = "Categories")]
    public List<CategorieUserLicenceDTO> Categories
    {
        get => _categories;
        set => _categories = value;
    }

    #endregion
}
