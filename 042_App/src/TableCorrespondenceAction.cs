/*
 * Captures the state of an edit to a correspondence table as an undoable step. It keeps the
 * project, the read-write client, the table's original, its edited bound object and a clone of the
 * original, plus whether the name changed. The action always reports itself useful and has an
 * empty label.
 */
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed partial class TableCorrespondenceAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataVM;
    private readonly PersistanceMySystemClientLectureEcriture _ClientMySystem;
    private readonly TableCorrespondance _TableCorrespondanceOriginal;
    private readonly TableCorrespondance _TableCorrespondance;
    private readonly TableCorrespondance _TableCorrespondanceOriginalClone;
    private readonly bool _IsRenommage;

    public TableCorrespondenceAction(ProjetDataDC projetDataVM, TableCorrespondanceVM tableCorrespondanceVM, PersistanceMySystemClientLectureEcriture clientMySystem)
    {
        _ProjetDataVM = projetDataVM;
        _ClientMySystem = clientMySystem;
        _TableCorrespondanceOriginal = tableCorrespondanceVM.Original;
        _TableCorrespondance = tableCorrespondanceVM.ObjetBinded;
        _TableCorrespondanceOriginalClone = Cloneur.Cloner(tableCorrespondanceVM.Original);
        // The names are compared ordinally and case-sensitively, so Sales against sales counts as
        // a rename.
        _IsRenommage = _TableCorrespondanceOriginal.Nom != _TableCorrespondance.Nom;
    }

    #region "IUndoRedo Interface"

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    #endregion
}
