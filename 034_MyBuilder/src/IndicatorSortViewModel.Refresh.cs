using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class IndicatorSortViewModel
{
    /// <summary>
    /// The sort follows the report's fields again: the indicators that are no longer numeric fields of the report drop
    /// out, the numeric fields that it lacks are added at the end, and the list is shown anew.
    /// </summary>
    private void Actualiser()
    {
        var champs = _reportVM.GetChampsReport(true, false, true).Select(champ => champ.ObjetBinded).Where(champ => champ.TypeAvecAgregation.IsNumerique()).ToList();
        _triSurIndicateur.Indicateurs.RemoveAll(item => !champs.Any(champ => ReferenceEquals(champ, item.Indicateur)));
        _triSurIndicateur.CreerTriIndicateurs(champs.Where(champ => !_triSurIndicateur.Indicateurs.Any(item => ReferenceEquals(champ, item.Indicateur))).ToList());
        InternalInit();
    }
}
