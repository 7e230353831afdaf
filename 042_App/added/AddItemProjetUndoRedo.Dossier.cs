using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyData.RUI.VueModele.Interface;

internal sealed partial class AddItemProjetUndoRedo
{
    /// <summary>The item's view model, built in its folder when the action is created.</summary>
    internal IItemProjetVM<ItemProjetBase> GetItemAjoute() => _ItemProjetVm;

    private void AddItemToProject()
    {
        _InDossierVM.Liste.Add(_ItemProjetVm);
        _ItemProjetVm.OuvrirTousLesParents();
    }

    private void RemoveItemfromProject() => _InDossierVM.Liste.Remove(_ItemProjetVm);
}
