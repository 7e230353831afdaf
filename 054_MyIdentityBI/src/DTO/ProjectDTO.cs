using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "ProjectDTO", Namespace = "TelbeZa.DataContract")]
    public readonly struct ProjectDTO
    {
        [DataMember(Name = "Id")]
        private readonly int _id;

        [DataMember(Name = "Name")]
        private readonly string _nom;

        [DataMember(Name = "Path")]
        private readonly string _path;

        [DataMember(Name = "AccountId")]
        private readonly int? _idcompte;

        /// <summary>
        /// Parameter order is id, account, name, path, unlike the field order.
        /// </summary>
        public ProjectDTO(int id, int? idcompte, string nom, string path)
        {
            _id = id;
            _idcompte = idcompte;
            _nom = nom;
            _path = path;
        }

        /// <summary>
        /// Copies a project and replaces only its path with the shadow path.
        /// </summary>
        public ProjectDTO(ProjectDTO projet, string cheminShadow)
            : this(projet.Id, projet.IdCompte, projet.Nom, cheminShadow) { }

        public int Id => _id;

        public string Nom => _nom;

        public string Path => _path;

        public int? IdCompte => _idcompte;
    }
}
