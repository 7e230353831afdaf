/// <summary>
/// Undoable action that wraps a filter, and optionally a second one, in a new group that takes the
/// first filter's place in its parent. The parents of both filters are captured in the constructor,
/// so the action must be built before either filter moves. InternalDo inserts the group at the
/// first filter's index before removing that filter, so the group takes its slot. It then moves the
/// first filter to index 0 and the second, taken from its own former parent, to index 1, setting
/// both the view-model parent and the bound object's parent each time, and opens and deselects both
/// groups. InternalUnDo inserts the first filter at the group's index in the original parent, puts
/// the second right after it, and only then removes the group.
/// </summary>
internal sealed class CreateGroupAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> filtreVM;

    private readonly MyKernel.RUI.VueModele.FiltreGroupeVM groupeParent;

    private readonly MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> secondFiltreVM;

    private readonly MyKernel.RUI.VueModele.FiltreGroupeVM secondGroupeParent;

    private readonly MyKernel.RUI.VueModele.FiltreGroupeVM nouveauGroupe;

    public CreateGroupAction(MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> _filtreVM, MyKernel.RUI.VueModele.FiltreGroupeVM _nouveauGroupe, MyKernel.RUI.VueModele.Interface.IFiltreBaseVM<MyKernel.BI.BI.Classe.FiltreBase> _secondFiltreVM = null)
    {
        this.filtreVM = _filtreVM;
        this.groupeParent = this.filtreVM.Parent;
        this.nouveauGroupe = _nouveauGroupe;
        this.secondFiltreVM = _secondFiltreVM;
        if (this.secondFiltreVM != null)
        {
            this.secondGroupeParent = this.secondFiltreVM.Parent;
        }
    }

    protected override void InternalDo()
    {
        this.groupeParent.AjouterFiltre(this.nouveauGroupe, this.groupeParent.Liste.IndexOf(this.filtreVM));
        this.groupeParent.RemoveFiltre(this.filtreVM);
        this.filtreVM.SetParent(this.nouveauGroupe);
        this.filtreVM.ObjetBinded.Parent = this.nouveauGroupe.ObjetBinded;
        this.nouveauGroupe.AjouterFiltre(this.filtreVM, 0);
        this.nouveauGroupe.Parent = this.groupeParent;
        ((MyKernel.BI.BI.Classe.FiltreBase)this.nouveauGroupe.ObjetBinded).Parent = this.groupeParent.ObjetBinded;
        if (this.secondFiltreVM != null)
        {
            // The second filter is removed from the parent it had before the move.
            this.secondGroupeParent.RemoveFiltre(this.secondFiltreVM);
            this.secondFiltreVM.SetParent(this.nouveauGroupe);
            this.secondFiltreVM.ObjetBinded.Parent = this.nouveauGroupe.ObjetBinded;
            this.nouveauGroupe.AjouterFiltre(this.secondFiltreVM, 1);
        }

        this.groupeParent.IsOuvert = true;
        this.groupeParent.IsSelected = false;
        this.nouveauGroupe.IsOuvert = true;
        this.nouveauGroupe.IsSelected = false;
    }

    protected override void InternalUnDo()
    {
        this.groupeParent.AjouterFiltre(this.filtreVM, this.groupeParent.Liste.IndexOf(this.nouveauGroupe));
        this.nouveauGroupe.RemoveFiltre(this.filtreVM);
        this.filtreVM.SetParent(this.groupeParent);
        this.filtreVM.ObjetBinded.Parent = this.groupeParent.ObjetBinded;
        if (this.secondFiltreVM != null)
        {
            this.groupeParent.AjouterFiltre(this.secondFiltreVM, this.groupeParent.Liste.IndexOf(this.filtreVM) + 1);
            this.nouveauGroupe.RemoveFiltre(this.secondFiltreVM);
            this.secondFiltreVM.SetParent(this.secondGroupeParent);
            this.secondFiltreVM.ObjetBinded.Parent = this.secondGroupeParent.ObjetBinded;
        }

        this.groupeParent.RemoveFiltre(this.nouveauGroupe);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_CreerGroupe;
    }
}
