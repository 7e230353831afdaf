/*
 * Moves a filter into the group that follows it as an undoable step. Do re-parents the filter and
 * its bound model into the group's first slot. Undo returns both to the group's parent, just
 * before the group.
 */
#nullable disable
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class AddFilterToGroupCommand : UndoRedoBase
{
    private readonly IFiltreBaseVM<FiltreBase> filtre;
    private readonly FiltreGroupeVM groupe;

    public AddFilterToGroupCommand(IFiltreBaseVM<FiltreBase> filtre)
    {
        this.filtre = filtre;
        // The group is fixed here, so Do and Undo act on the same group. The direct cast throws if
        // the following item is not a FiltreGroupeVM.
        this.groupe = (FiltreGroupeVM)this.filtre.Suivant();
    }

    protected override void InternalDo()
    {
        ((IMyComposite<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>)this.filtre).Parent.RemoveFiltre(this.filtre);
        ((IMyCompositeAvecSetParent<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>)this.filtre).SetParent(this.groupe);
        ((IVueModeleBase<FiltreBase>)this.filtre).ObjetBinded.Parent = this.groupe.ObjetBinded;
        this.groupe.AjouterFiltre(this.filtre, 0);
    }

    protected override void InternalUnDo()
    {
        ((IMyCompositeAvecSetParent<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>)this.filtre).SetParent(this.groupe.Parent);
        ((IVueModeleBase<FiltreBase>)this.filtre).ObjetBinded.Parent = ((FiltreBase)this.groupe.ObjetBinded).Parent;
        this.groupe.RemoveFiltre(this.filtre);
        // Inserting at the group's own index puts the filter just before it: a group at 3 leaves
        // the filter at 3 and the group at 4.
        this.groupe.Parent.AjouterFiltre(this.filtre, this.groupe.Parent.Liste.IndexOf((IFiltreBaseVM<FiltreBase>)this.groupe));
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle()
    {
        return Traduction.rs_EntrerFiltreDansGroupeDessous;
    }
}
