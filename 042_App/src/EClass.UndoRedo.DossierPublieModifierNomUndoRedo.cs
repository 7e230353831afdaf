/*
 * Undoable rename of a published folder that also marks the project as modified and locked, and
 * saves the published folders to persistence on each do and undo.
 */
using System.Runtime.CompilerServices;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyDatabase.Interface.Factory;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed class DossierRenameUndo : UndoRedoBase
{
    private readonly DossierPubliedHierarchieVM _DossierPubliedHierarchieVM;
    private readonly string _NomNew;
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly string _NomOld;
    private readonly PersistanceMySystemClientLectureEcriture _PersistanceMySystemClientLectureEcriture;
    internal DossierRenameUndo(DossierPubliedHierarchieVM dossierPubliedHierarchieVM, string nomNew, ProjetDataDC projetDataDC, PersistanceMySystemClientLectureEcriture persistanceMySystemClientLectureEcriture)
    {
        _DossierPubliedHierarchieVM = dossierPubliedHierarchieVM;
        // The old name is captured at construction, so the action must be built before the name
        // changes.
        _NomOld = dossierPubliedHierarchieVM.Nom;
        _NomNew = nomNew;
        _ProjetDataDC = projetDataDC;
        _PersistanceMySystemClientLectureEcriture = persistanceMySystemClientLectureEcriture;
    }
    protected override void InternalDo()
    {
        _DossierPubliedHierarchieVM.Nom = _NomNew;
        // Set to true before the project's whole DossierPublies collection is saved.
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
        _PersistanceMySystemClientLectureEcriture.EnregistrerModelManagement(((Projet)_ProjetDataDC.ObjetBinded).DossierPublies);
    }
    /// <summary>
    /// Undo restores the name, sets the lock flag, then saves the published folders.
    /// </summary>
    protected override void InternalUnDo()
    {
        _DossierPubliedHierarchieVM.Nom = _NomOld;
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
        _PersistanceMySystemClientLectureEcriture.EnregistrerModelManagement(((Projet)_ProjetDataDC.ObjetBinded).DossierPublies);
    }
    protected override bool InternalIsUtile()
    {
        // Renaming to the same name makes the action useless; the comparison is ordinal and
        // case-sensitive.
        return _NomOld != _NomNew;
    }
    public override string GetLibelle()
    {
        // The label uses the current name, so it shows the new name after Do and the old name
        // after undo.
        return string.Format(Traduction.rs_RenommageDossierPublie, _DossierPubliedHierarchieVM.Nom);
    }
}
