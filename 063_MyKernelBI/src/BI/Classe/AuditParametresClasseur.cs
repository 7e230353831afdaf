/*
 * Immutable log parameters for one workbook: its path, its name and the absolute address of a
 * report cell. DataContract serialization writes them as LogParameterWorkBook, with the members
 * WorkBookPath, WorkBookName and ReportCell.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "LogParameterWorkBook")]
    public sealed class AuditParametresClasseur
    {
        [DataMember(Name = "WorkBookPath")]
        private readonly string _CLASSEUR_CHEMIN;

        [DataMember(Name = "WorkBookName")]
        private readonly string _CLASSEUR_NOM;
        
        [DataMember(Name = "ReportCell")]
        private readonly string _CELLULE_ADRESSE_ABSOLUE;

        /// <summary>
        /// The name comes before the path here, which is the reverse of the field order, so callers
        /// that pass arguments by position must give classeurNom first.
        /// </summary>
        public AuditParametresClasseur(string classeurNom,
                                       string classeurChemin,
                                       string celluleAdresseAbsolue)
        {
            _CELLULE_ADRESSE_ABSOLUE = celluleAdresseAbsolue;
            _CLASSEUR_NOM            = classeurNom;
            _CLASSEUR_CHEMIN         = classeurChemin;
        }

        public string ClasseurChemin =>
                _CLASSEUR_CHEMIN;

        public string ClasseurNom =>
                _CLASSEUR_NOM;

        public string CelluleAdresseAbsolue =>
                _CELLULE_ADRESSE_ABSOLUE;
    }
}
