/*
 * Builder view states: home, sources, final report and field view.
 */
namespace MyBuilder.RUI.VueModele.MyEnum
{
    public enum EnumEtatVisualisationBuilder
    {
        VueAccueil,
        VueSources,
        VueReportFinal,
        VueChamp
    }
}
