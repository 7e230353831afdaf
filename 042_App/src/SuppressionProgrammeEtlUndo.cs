/*
 * Deletes an ETL program as an undoable step. Do removes it from the project's list and from
 * persistence. Undo adds it back to the list and saves it again along with the project's model
 * tree.
 */
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;

internal sealed class SuppressionProgrammeEtlUndo : UndoRedoBase
{
    private readonly ProjetData _projetData;

    private readonly ProgrammeEtl _programmeEtl;

    private readonly PersistanceMySystemClientLectureEcriture _persistance;

    public SuppressionProgrammeEtlUndo(ProjetData projetData, ProgrammeEtl programmeEtl, PersistanceMySystemClientLectureEcriture persistanceMySystemClientLectureEcriture)
    {
        _projetData = projetData;
        _programmeEtl = programmeEtl;
        _persistance = persistanceMySystemClientLectureEcriture;
    }

    protected override void InternalDo()
    {
        _projetData.ProgrammesETLs.Remove(_programmeEtl);
        _persistance.SupprimerETL(_programmeEtl);
    }

    protected override void InternalUnDo()
    {
        _projetData.ProgrammesETLs.Add(_programmeEtl);
        // Saving again takes the project's models, enumerated from the project list at the moment
        // of undo.
        _persistance.EnregistrerETL(_programmeEtl, ((Dossier)_projetData).Liste.EnumererArbreModele());
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
