using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The drag and drop of the diffusions' tree: a diffusion or a folder moves into another folder,
/// or to the project's top level, through DeplacerDiffusionUndoRedo.
/// </summary>
public sealed partial class ProjetMessengerDC : IConteneurDraggable<IDiffusionBaseVM<DiffusionBase>>, IDroppablePreview<IDiffusionBaseVM<DiffusionBase>>
{
    private IDiffusionBaseVM<DiffusionBase>? _receveurDrop;

    public ISelecteur<IDiffusionBaseVM<DiffusionBase>> Selecteur => DiffusionsSelecteur;

    public Point LastPositionConnue { get; set; }

    public void FinaliserDrag()
    {
    }

    public bool IsAllowDrag(object objet) => objet is IDiffusionBaseVM<DiffusionBase>;

    public DragDropEffects IsAllowDrop(object objet) => objet is IDiffusionBaseVM<DiffusionBase> diffusion ? IsAllowDrop(diffusion) : DragDropEffects.None;

    public void Dropper(object objet, int index, IConteneurDraggable draggable) => Dropper((IDiffusionBaseVM<DiffusionBase>)objet, index, draggable);

    public bool IsReceveurGroupe(object objet) => objet is DiffusionGroupeVM;

    /// <summary>
    /// A diffusion as target stands for its folder, no target for the top level. The drop is
    /// refused where the item already is, and for a folder into itself or its own subtree.
    /// </summary>
    public DragDropEffects IsAllowDrop(IDiffusionBaseVM<DiffusionBase> objetADropper)
    {
        var dossier = GetDossier(_receveurDrop);
        if (objetADropper == null || objetADropper == _receveurDrop || objetADropper.Parent == dossier)
            return DragDropEffects.None;
        for (var parent = dossier; parent != null; parent = parent.Parent)
        {
            if (parent == objetADropper)
                return DragDropEffects.None;
        }
        return DragDropEffects.Move;
    }

    public void Dropper(IDiffusionBaseVM<DiffusionBase> objet, int index, IConteneurDraggable draggable)
        => UndoRedoManager.AjouterEtDo(new DeplacerDiffusionUndoRedo(objet, GetDossier(_receveurDrop)!, this));

    public void SetReceveur(object objet) => _receveurDrop = objet as IDiffusionBaseVM<DiffusionBase>;

    private static DiffusionGroupeVM? GetDossier(IDiffusionBaseVM<DiffusionBase>? diffusion) => diffusion as DiffusionGroupeVM ?? diffusion?.Parent;
}
