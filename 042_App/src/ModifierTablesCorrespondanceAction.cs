/*
 * Groups the given undo actions into one composite labelled as a change of the correspondence
 * tables, keeping a reference to the project data.
 */
using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Action composee de modification des tables de correspondance
/// </summary>
internal sealed class ModifierTablesCorrespondanceAction : UndoRedoComposite
{
    private readonly ProjetDataDC _projetDataDC;

    public ModifierTablesCorrespondanceAction(ProjetDataDC projetDataDC, IEnumerable<UndoRedoBase> actions)
        : base(actions, Traduction.rs_ModifierLesTablesDeCorrespondance, null)
    {
        this._projetDataDC = projetDataDC;
    }
}
