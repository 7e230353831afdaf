using System.Collections.Generic;
using System.Linq;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC
{
    /// <summary>
    /// The project itself is never locked for others (IsVerrouilleForOthers): its items take the
    /// locks, so it has none to take or release.
    /// </summary>
    public void VerrouillerItem()
    {
    }

    public void DeverrouillerItem()
    {
    }

    public void MettreAJourVerrouillage() => OnPropertyChanged(nameof(IsVerrouilled));

    /// <summary>
    /// Moves the dropped items into the folder under the pointer (a dataset's folder for a
    /// dataset, the project itself when there is none), through one undo step.
    /// </summary>
    public void Dropper(IList<IItemProjetVM<ItemProjetBase>> objet, int index, IConteneurDraggable draggable)
    {
        if (IsAllowDrop(objet) == System.Windows.DragDropEffects.None) return;
        IDossierVM<Dossier> destination = receiver == null || ReferenceEquals(receiver, this)
            ? this
            : receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.DATASETDATA ? receiver.Parent : receiver as IDossierVM<Dossier> ?? receiver.Parent;
        GetUndoRedoManager().AjouterEtDo(new MoveItemsUndoRedo(this, objet.ToList(), destination, (PersistanceMySystemClientLectureEcriture)GetPersistanceClient()));
        draggable?.FinaliserDrag();
    }
}
