using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// Sharing opened from a model's editor, which offers it only to a user who may change it.
/// </summary>
public sealed partial class PartageItemDC
{
    public PartageItemDC(Projet projet, IAccesVM acces, SourceProjetClient sourceProjetCLient, UndoRedoManager undoRedoManager)
        : this(projet, acces, sourceProjetCLient, undoRedoManager, true)
    {
    }
}
