using MyBuilder.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ComplementModeleVM
    {
        /// <summary>
        /// The complement's model is built on a multi-report, whose totals come from its sub-reports' models.
        /// </summary>
        internal bool HasTotauxModeles() => ObjetBinded.Modele is ModeleMultiReport;
    }
}
