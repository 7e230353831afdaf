/*
 * Describes a project as a client sees it, as an immutable struct with two groups of members. One
 * constructor fills the name, the path and the product flags (IsData, IsCyritia, IsBuilder,
 * IsMessenger, IsAdministrator, IsPage, IsCenter, IsEmbedded), and leaves the user members at
 * their defaults. Another fills the user members (login, user id, Sid, edition, IdSain, manager
 * flag) and sets only IsCenter among the flags. A third copies an existing project and swaps its
 * path for a shadow path.
 */
using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "Project", Namespace = "TelbeZa.DataContract")]
    public readonly struct ProjetDTO
    {
        [DataMember(Name = "Name")]
        private readonly string _nom;

        [DataMember(Name = "Path")]
        private readonly string _chemin;

        [DataMember(Name = "IsData")]
        private readonly bool _isData;

        [DataMember(Name = "IsCyritia")]
        private readonly bool _isCyritia;

        [DataMember(Name = "IsBuilder")]
        private readonly bool _isBuilder;

        [DataMember(Name = "IsMessenger")]
        private readonly bool _isMessenger;

        [DataMember(Name = "IsAdministrator")]
        private readonly bool _isAdministrator;

        [DataMember(Name = "IsPage")]
        private readonly bool _isPage;

        [DataMember(Name = "IsCenter")]
        private readonly bool _isCenter;

        [DataMember(Name = "IsEmbedded")]
        private readonly bool _isEmbedded;

        /// <summary>
        /// Login, Sid and IdSain are marked nullable; the flag constructor leaves them null.
        /// </summary>
        [DataMember(Name = "Login")]
        private readonly string? _login;

        [DataMember(Name = "IdUser")]
        private readonly int _idUser;

        [DataMember(Name = "Sid")]
        private readonly string? _sid;

        [DataMember(Name = "Edition")]
        private readonly EnumEditionProduit _edition;

        [DataMember(Name = "IdSain")]
        private readonly string? _idSain;

        [DataMember(Name = "IsGerant")]
        private readonly bool _isGerant;

        /// <summary>
        /// Login, IdUser, Sid, Edition, IdSain and IsGerant are not set here and stay null, zero or
        /// false.
        /// </summary>
        public ProjetDTO(string nom, string chemin, bool isData, bool isCyritia, bool isBuilder, bool isMessenger, bool isAdministrator, bool isPage, bool isCenter, bool isEmbedded)
        {
            _nom = nom;
            _chemin = chemin;
            _isData = isData;
            _isCyritia = isCyritia;
            _isBuilder = isBuilder;
            _isMessenger = isMessenger;
            _isAdministrator = isAdministrator;
            _isPage = isPage;
            _isCenter = isCenter;
            _isEmbedded = isEmbedded;
        }

        /// <summary>
        /// A project of the server as a signed-in user sees it: its user, edition, id and whether the
        /// user is its licence manager; listed for the Center, it is a Center project.
        /// </summary>
        public ProjetDTO(string nom, string login, int idUser, string sid, EnumEditionProduit edition, string? idSain, string chemin, bool isGerant, MyEditeur.MyEnum.EnumProduit produit = MyEditeur.MyEnum.EnumProduit.Erreur)
        {
            // Clearing the whole struct first gives every flag this constructor does not set, such
            // as IsData or IsEmbedded, the value false.
            this = default;
            // Only produit Center gives true; the default Erreur and every other product give
            // false. Example: passing EnumProduit.Center yields IsCenter true with every other
            // flag false.
            _isCenter = produit == MyEditeur.MyEnum.EnumProduit.Center;
            _nom = nom;
            _login = login;
            _idUser = idUser;
            _sid = sid;
            _edition = edition;
            _idSain = idSain;
            _chemin = chemin;
            _isGerant = isGerant;
        }

        /// <summary>
        /// Same project with only the path replaced by the shadow path; every other member is
        /// copied.
        /// </summary>
        public ProjetDTO(ProjetDTO projet, string cheminShadow)
        {
            // Assigning the struct copies every member at once, so only the path needs overwriting
            // afterwards.
            this = projet;
            _chemin = cheminShadow;
        }

        public string Nom => _nom;

        public string Chemin => _chemin;

        public bool IsData => _isData;

        public bool IsCyritia => _isCyritia;

        public bool IsBuilder => _isBuilder;

        public bool IsMessenger => _isMessenger;

        public bool IsAdministrator => _isAdministrator;

        public bool IsPage => _isPage;

        public bool IsCenter => _isCenter;

        public bool IsEmbedded => _isEmbedded;

        public string? Login => _login;

        public int IdUser => _idUser;

        public string? Sid => _sid;

        public EnumEditionProduit Edition => _edition;

        public string? IdSain => _idSain;

        public bool IsGerant => _isGerant;
    }
}
