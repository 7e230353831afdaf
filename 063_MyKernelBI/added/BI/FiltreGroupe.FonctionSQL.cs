using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    public sealed partial class FiltreGroupe
    {
        /// <summary>
        /// Whether the group's filter can be turned into an SQL function: none of its criteria has to run outside SQL.
        /// </summary>
        public bool IsFonctionSQLPossible => GetCompatibilite(EnumTypeExecution.ModeMixte, false, true) is EnumCompatibiliteExecutionFiltre.Aucun or EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL or EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;
    }
}
