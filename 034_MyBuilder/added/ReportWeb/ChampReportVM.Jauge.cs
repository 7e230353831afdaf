namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ChampReportVM
    {
        /// <summary>A cell shows the gauge that its report carries.</summary>
        internal MyBuilder.BI.BI.Classe.ProprieteJauge ProprieteJauge => Report.ObjetBinded.ProprieteJauge;
    }
}
