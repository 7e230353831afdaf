using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Execution.Formule
{
    public sealed partial class FormuleChamp
    {
        /// <summary>
        /// Champ source de la formule (celui qu'elle lit).
        /// </summary>
        internal Champ proprieteChampSource => Champ;

        /// <summary>
        /// Champ BI porté par la formule.
        /// </summary>
        internal Champ FormuleBI => Champ;
    }

    /// <summary>
    /// Type de la valeur lue par une formule champ.
    /// </summary>
    internal static class FormuleChampHelper
    {
        internal static BI.MyEnum.EnumChamp EnumChamp(this FormuleChamp formuleChamp) => formuleChamp.GetChampType();
    }
}
