using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// Project entry with one flag for each product module.
    /// </summary>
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
        /// Ten positional parameters, eight of them bool; a swapped argument compiles silently.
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
        /// Same project with only the path replaced by the shadow path; every flag is copied in
        /// constructor order.
        /// </summary>
        public ProjetDTO(ProjetDTO projet, string cheminShadow)
            : this(projet.Nom, cheminShadow, projet.IsData, projet.IsCyritia, projet.IsBuilder, projet.IsMessenger, projet.IsAdministrator, projet.IsPage, projet.IsCenter, projet.IsEmbedded) { }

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
    }
}
