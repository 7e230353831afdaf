using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class ReportPreferencesVM
{
    /// <summary>
    /// The listing's layout tab is the one shown.
    /// </summary>
    private bool IsOngletFormatLayoutSelected() => OngletSelected == EnumOnglet.MiseEnPageListing;
}
