/*
 * Undoable action that moves a filter into the group just before it, appending it at the end. Undo
 * moves the filter back out, right after that group.
 */
using GalroVik.FW.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>Classe <c>GroupMoveAction</c> Commande de déplacement de filtre dans un groupe.</summary>
internal sealed class GroupMoveAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> filtreVM;

    private readonly MyKernel.RUI.VueModele.FiltreGroupeVM groupeVM;
    
    public GroupMoveAction(MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> _deplaceVM)
    {
        this.filtreVM = _deplaceVM;
        // The explicit cast throws if the preceding item is not a FiltreGroupeVM. The group is
        // fixed here, so the action must be built while the filter still follows it.
        this.groupeVM = (MyKernel.RUI.VueModele.FiltreGroupeVM)this.filtreVM.Precedent();
    }

    protected override void InternalDo()
    {
        this.filtreVM.Parent.RemoveFiltre(this.filtreVM);
        this.filtreVM.SetParent(this.groupeVM);
        this.filtreVM.ObjetBinded.Parent = this.groupeVM.ObjetBinded;
        // Adding at Count puts the filter after every existing member of the group.
        this.groupeVM.AjouterFiltre(this.filtreVM, this.groupeVM.Count);
    }

    protected override void InternalUnDo()
    {
        this.filtreVM.SetParent(this.groupeVM.Parent);
        this.filtreVM.ObjetBinded.Parent = ((MyKernel.BI.BI.Classe.FiltreBase)this.groupeVM.ObjetBinded).Parent;
        this.groupeVM.RemoveFiltre(this.filtreVM);
        // Example: with the group at index 2 in its parent, the filter returns at index 3, just
        // after the group, which is where it was before the move.
        this.groupeVM.Parent.AjouterFiltre(this.filtreVM, this.groupeVM.Parent.Liste.IndexOf(this.groupeVM) + 1);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_EntrerFiltreDansGroupeDessus;
    }
}
