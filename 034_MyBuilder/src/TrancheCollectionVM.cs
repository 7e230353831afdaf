/*
 * Observable collection of view models over a list of Tranche objects, wrapping each one in a
 * TrancheVM that shares the collection's undo manager and selector.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class TrancheCollectionVM : MyObservableVueModeleCollectionSimpleBase<TrancheVM, Tranche>
{
    private readonly UndoRedoManager _UndoRedoManager;
    private readonly ISelecteur _Selecteur;

    internal TrancheCollectionVM(List<Tranche> listTranche, UndoRedoManager undoRedoManager, ISelecteur selecteur)
    : base(listTranche)
    {
        _UndoRedoManager = undoRedoManager;
        _Selecteur = selecteur;
        // Filled only after both fields are set, since Convertir passes them to every TrancheVM.
        PeuplerCollection();
    }

    public override TrancheVM Convertir(Tranche tranche)
    {
        return new TrancheVM(tranche, _UndoRedoManager, _Selecteur);
    }
}
