/*
 * Contract exposing an UndoRedoManager through one read-only property.
 */
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele.Interface;

public interface IPrincipalDC
{
    UndoRedoManager UndoRedoManager { get; }
}
