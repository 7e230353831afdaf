using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Classe
{
    public sealed partial class ChampMoteurSQL
    {
        /// <summary>
        /// Le champ du select porte un nombre décimal (lu par la génération multi-requête : une mesure, que la fusion des
        /// requêtes ne prend pas pour clef).
        /// </summary>
        public bool IsDouble => _champSource.Type == EnumChamp.Decimal;
    }
}
