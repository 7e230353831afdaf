using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's items that the tables window offers for selection, in a tree of their own.
/// </summary>
public sealed partial class ProjetDataDC
{
    private readonly List<ItemProjetBase> _itemProjetSelectable = new();
    private MyObservableItemProjetCollection itemProjetSelectableCollection;

    internal MyObservableItemProjetCollection ItemProjetSelectableCollection =>
        itemProjetSelectableCollection ??= new MyObservableItemProjetCollection(_itemProjetSelectable, GetUndoRedoManager(), this, GetSourceProjetClient(), this, ObjetBinded, GetSelecteurItemProjet());
}
