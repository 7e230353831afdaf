using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Permet de décrire un log sur une exécution d'un élément du projet.
    /// </summary>
    [DataContract(Name = "LogDetail", Namespace = "TelbeZa.DataContract")]
    public readonly partial struct LogDetail
    {
        /// <summary>
        /// The DataMember names make up the serialized contract; renaming a field in code does not
        /// change it, but changing a Name breaks existing readers.
        /// </summary>
        [DataMember(Name = "LogType")]
        private readonly EnumTypeLog _Type;

        [DataMember(Name = "ObjectName")]
        private readonly string _NomObjet;

        [DataMember(Name = "Result")]
        private readonly EnumResultatLog _Résultat;

        [DataMember(Name = "Id")]
        private readonly string _Identifiant;

        /// <summary>
        /// The start date is kept as a string exactly as supplied; it is never parsed here.
        /// </summary>
        [DataMember(Name = "StartDate")]
        private readonly string _DateDebut;
        /// <summary>
        /// Constructeur.
        /// </summary>
        public LogDetail(EnumTypeLog type, string nomObjet, EnumResultatLog resultat, string identifiant, string dateDebut)
        {
            // Immutable: every value is fixed at construction.
            _Type = type;
            _NomObjet = nomObjet;
            _Résultat = resultat;
            _Identifiant = identifiant;
            _DateDebut = dateDebut;
        }

        /// <summary>
        ///  Le type d'évènement de logs.
        /// </summary>
        public EnumTypeLog Type => _Type;

        /// <summary>
        /// Nom de l'élément à afficher. Un élément du projet identifié par son identifiant contenu dans le log. 
        /// </summary>
        public string NomObjet => _NomObjet;

        /// <summary>
        /// Le résultat de l'exécution de l'élément du projet.
        /// </summary>
        public EnumResultatLog Resultat => _Résultat;

        /// <summary>
        /// L'identifiant de l'élément exécuté.
        /// </summary>
        public string Identifiant => _Identifiant;

        /// <summary>
        /// Donne la date à laquelle l'élément du projet a été exécuté.
        /// </summary>
        public string DateDebut => _DateDebut;
    }
}
