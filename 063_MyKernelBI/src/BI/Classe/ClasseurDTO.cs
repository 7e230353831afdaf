namespace MyKernel.BI.BI.Classe
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using MyKernel.BI.BI.Interface;


    /// <summary>
    /// Classeur intégré dans le total web
    /// </summary>
    [DataContract(Name = "Workbook", Namespace = "TelbeZa.DataContract")]
    public sealed class ClasseurDTO : INom
    {
        /// <summary>
        /// Nom du classeur
        /// </summary>
        [DataMember(Name = "WorkbookName")]
        private readonly string _nom;

        /// <summary>
        /// Feuilles du classeur
        /// </summary>
        [DataMember(Name = "WorkbookSheets")]
        private readonly List<FeuilleDTO> _feuilles;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ClasseurDTO"/>.
        /// </summary>
        /// <param name="nom">
        /// Nom du classeur
        /// </param>
        public ClasseurDTO(string nom)
        {
            // Feuilles starts empty and is returned as the same mutable list, so callers add
            // sheets to it directly.
            _nom = nom;
            _feuilles = new List<FeuilleDTO>();
        }

        /// <summary>
        /// Nom du classeur
        /// </summary>
        public string Nom
        {
            get { return _nom; }
        }

        /// <summary>
        /// Feuilles du classeur
        /// </summary>
        public List<FeuilleDTO> Feuilles
        {
            get { return _feuilles; }
        }
    }
}
