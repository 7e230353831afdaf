using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper
{
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Textes de la formule dans la première langue de formule : le nom puis les libellés de ses paramètres.
        /// </summary>
        private static string[] GetTexteFormuleLangue1(this EnumFormule formule) => GetFormuleLabels(formule);
    }
}
