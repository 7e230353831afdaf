using MyKernel.BI.BI.MyEnum;
using MyCore.FW.Helper;

/// <summary>
/// The field's values are listed for every sort but the base's own order.
/// </summary>
internal sealed partial class TriChampVM
{
    public bool IsTriValeurs => SelecteurTypeTri.SelectedItem is not null && SelecteurTypeTri.SelectedItem.Valeur.IsIn(EnumTri.Croissant, EnumTri.Decroissant, EnumTri.FixerValeur);
}
