using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;

namespace MyData.RUI.VueModele
{
    public sealed partial class ChampDestinationVM
    {
        /// <summary>
        /// The field can hold another field's quality range: the range is read through the ETL's query of its model
        /// (Modele.GetModeleChampQualite), so the field must be computed in SQL there.
        /// </summary>
        internal bool IsUtilisableEnModelisation => ObjetBinded.IsCompatibleSQL(EnumTypeExecution.ETL,
            (ObjetBinded.Owner as Modele)?.GetConnexionBaseDeDonneeModele(EnumTypeExecution.ETL)?.IsTraductionFonctionSQL ?? false);
    }
}
