using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's published folders as view models: adding or removing one writes it back to the
/// project's list of published folders.
/// </summary>
public sealed class MyObservableDossierHierarchieCollectionBase : MyObservableVueModeleCollectionSimpleBase<DossierPubliedHierarchieVM, DossierPublied>
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly UndoRedoManager _UndoRedoManager;
    private readonly ISelecteur _Selecteur;

    internal MyObservableDossierHierarchieCollectionBase(List<DossierPublied> dossiers, ProjetDataDC projetDataDC, UndoRedoManager undoRedoManager, ISelecteur selecteur) : base(dossiers)
    {
        _ProjetDataDC = projetDataDC;
        _UndoRedoManager = undoRedoManager;
        _Selecteur = selecteur;
        PeuplerCollection();
    }

    public override DossierPubliedHierarchieVM Convertir(DossierPublied objet) => new DossierPubliedHierarchieVM(objet, _ProjetDataDC, _UndoRedoManager, _Selecteur);

    /// <summary>Every model entry of every published folder.</summary>
    public IEnumerable<HierarchieVM> EnumererHierarchies() => this.SelectMany(dossier => dossier.Hierarchies);

    public IEnumerable<HierarchieVM> GetToutesLesHierarchies() => EnumererHierarchies();

    /// <summary>Puts the folders in name order (case ignored), in the project's list too.</summary>
    public void TrierDossiers()
    {
        List<DossierPubliedHierarchieVM> tries = this.OrderBy(d => d.Nom, StringComparer.CurrentCultureIgnoreCase).ToList();
        for (int i = 0; i < tries.Count; i++)
        {
            int index = IndexOf(tries[i]);
            if (index != i)
                Move(index, i);
        }
    }
}
