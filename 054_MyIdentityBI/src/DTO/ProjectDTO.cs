/*
 * Describes a project as an immutable struct: id, optional account id, name and path, plus an
 * optional edition, IdSain and licence manager login. The three constructors chain. The short one
 * sets only the first four, the full one adds the rest, and the copy one rebuilds a project around
 * a shadow path.
 */
using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;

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

        /// <summary>
        /// Nullable, so a project can be sent without an account id.
        /// </summary>
        [DataMember(Name = "AccountId")]
        private readonly int? _idcompte;

        [DataMember(Name = "Edition")]
        private readonly EnumEditionProduit _edition;

        [DataMember(Name = "IdSain")]
        private readonly string? _idSain;

        [DataMember(Name = "GerantLicence")]
        private readonly string? _gerantLicence;

        /// <summary>
        /// Edition, IdSain and GerantLicence keep their defaults here: the enum's zero value and
        /// null.
        /// </summary>
        public ProjectDTO(int id, int? idcompte, string nom, string path)
        {
            _id = id;
            _idcompte = idcompte;
            _nom = nom;
            _path = path;
        }

        /// <summary>
        /// A project with its edition, its id and the login of its licence manager.
        /// </summary>
        public ProjectDTO(int id, int? idcompte, string nom, string path, EnumEditionProduit edition, string? idSain, string? gerantLicence)
            : this(id, idcompte, nom, path)
        {
            _edition = edition;
            _idSain = idSain;
            _gerantLicence = gerantLicence;
        }

        /// <summary>
        /// Copies through the properties into the full constructor; any field not passed there
        /// would come out at its default.
        /// </summary>
        public ProjectDTO(ProjectDTO projet, string cheminShadow)
            : this(projet.Id, projet.IdCompte, projet.Nom, cheminShadow, projet.Edition, projet.IdSain, projet.GerantLicence) { }

        public int Id => _id;

        public string Nom => _nom;

        public string Path => _path;

        public int? IdCompte => _idcompte;

        public EnumEditionProduit Edition => _edition;

        public string? IdSain => _idSain;

        public string? GerantLicence => _gerantLicence;
    }
}
