using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    public partial class Champ : IChampQualite
    {
        /// <summary>Clé de persistance de la classe (celle de ClasseAutomatized).</summary>
        private const string CLE = "Field";

        /// <summary>Clé de persistance du nom SQL (elle reprend le nom de la propriété, README).</summary>
        private const string NOM_SQL = "NomSQL";

        /// <summary>
        /// Rempli la liste des champs utilisés par ce champ (ChampConso y ajoute ses champs sources).
        /// </summary>
        internal virtual void IntRemplirChampV5(List<Champ> champsFinaux, List<Champ> champs, bool isRecursif)
        {
            InterneRemplirChampUtilise(champs, Owner, isRecursif);
        }

        /// <summary>Le champ porte une règle de qualité (unicité, plage de valeurs ou formule de validation).</summary>
        public bool IsQualite => QualiteIsUnique || QualiteIsDansPlage || !QualiteTexteFormuleValidation.IsFormuleVide();

        /// <summary>La formule du champ agrège ses sources (fonction d'agrégat SQL).</summary>
        public bool IsTousChampsAgregeSource => _formuleTelbeZa != null && _formuleTelbeZa.IsUtiliseFormuleSQLAgrege();

        /// <summary>Le champ est agrégé dans le modèle (destination), sa formule n'agrégeant pas ses sources.</summary>
        public bool IsTousChampsAgregeDestination => IsAgrege && !IsTousChampsAgregeSource;

        /// <summary>Le champ n'est agrégé ni en source ni en destination : il s'accorde avec l'un ou l'autre.</summary>
        public bool IsTousChampsAgregePossible => !IsAgrege && !IsTousChampsAgregeSource;

        /// <summary>Identifiant du champ.</summary>
        public string IdChamp => Identifiant;

        /// <summary>Type de données du champ.</summary>
        public EnumChamp EnumChamp => Type;

        /// <summary>
        /// Ajoute a la liste champs les champs sources, sans s'arrêter au premier champ de modèle ou de table.
        /// </summary>
        public RetourAvecErreur RemplirChampSourceUtilise(List<Champ> champs) => RemplirChampSourceUtilise(champs, false);
    }
}
