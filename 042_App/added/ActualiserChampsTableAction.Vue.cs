using System.Linq;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// The editor after the table's fields change: the joins on the table and the destination fields are checked again
/// and the join lists read again.
/// </summary>
internal partial class ActualiserChampsTableAction
{
    private void UpdateVm()
    {
        foreach (var jointure in _Jointures.Concat(_JointuresParDefault))
            RegleHelper.Verifier(jointure.Regles);
        foreach (var champ in _ConstructionModeleVM.ChampsDestinations.EnumererArbreChamp())
            RegleHelper.Verifier(champ.Regles);
        _ConstructionModeleVM.ActualiserJointures();
    }
}
