using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The view model of a field's ascending or descending sort.
/// </summary>
internal sealed class AlphaNumericSortVM : TriBaseVM<TriAlphaNumerique>
{
    internal AlphaNumericSortVM(TriAlphaNumerique tri) : base(tri)
    {
    }
}
