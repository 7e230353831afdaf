/*
 * Decides how a field is aggregated for a given execution type, treating Report runs specially:
 * there, fields that are not report fields, or whose formula uses an SQL aggregate, get no
 * aggregation of their own.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Execution.Helper
{
    public static class AgregationHelper
    {
        /// <summary>
        /// A Report field whose formula uses an SQL aggregate counts as aggregated here even though
        /// GetEffectiveAgregation gives Aucune for that same field.
        /// </summary>
        public static bool IsChampAgreged(this Champ champ, EnumTypeExecution execution)
        {
            if (execution == EnumTypeExecution.Report && champ.FormuleTelbeZa != null && champ.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege())
            {
                return true;
            }
            return champ.GetEffectiveAgregation(execution).IsAgreged();
        }

        internal static EnumAgregation GetEffectiveAgregation (this Champ champ, EnumTypeExecution execution)
        {
            if (execution == EnumTypeExecution.Report)
            {
                if (!champ.IsChampReport){
                    return EnumAgregation.Aucune;
                }
                if (champ.FormuleTelbeZa != null && champ.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege()){
                return EnumAgregation.Aucune;
                }
            }
            return champ.Agregation;
        }
    }
}
