using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// What the report's query display and total queries read on a field's execution formula.
    /// </summary>
    internal static class FormuleExecutionDistinctHelper
    {
        extension(IFormuleExecutionBI<Champ> formule)
        {
            /// <summary>
            /// The field counts its distinct values; cleared, it counts all of them, which each query of a
            /// multi-query source can give.
            /// </summary>
            internal bool IsDistinct
            {
                get => formule.Agregation == EnumAgregation.NombreDeSansDoublon;
                set => formule.SetAgregation(value ? EnumAgregation.NombreDeSansDoublon : EnumAgregation.NombreDe);
            }
        }
    }
}
