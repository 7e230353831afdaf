using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper
{
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// The formulas that a filter's follow-up formula may use: all but the reserved internal ones.
        /// </summary>
        public static bool IsFormuleAllowedInFormuleSuiviFonctionnalite(this EnumFormule formule) => formule.IsOutsideReservedRange();
    }
}
