/*
 * Wraps adding an ETL program to a project as an undoable step: InternalDo appends the stored
 * instance to ProgrammesETLs and InternalUnDo removes that same instance.
 */
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

sealed class AddEtlProgramUndo : UndoRedoBase
{
    private readonly MyData.BI.Classe.ProjetData _projetData;
    private readonly MyKernel.BI.BI.Classe.ProgrammeEtl _etl;

    public AddEtlProgramUndo(MyData.BI.Classe.ProjetData projetData, MyKernel.BI.BI.Classe.ProgrammeEtl etl)
    {
        _projetData = projetData;
        _etl = etl;
    }

    protected override void InternalDo()
    {
        _projetData.ProgrammesETLs.Add(_etl);
    }

    protected override void InternalUnDo()
    {
        _projetData.ProgrammesETLs.Remove(_etl);
    }

    protected override bool InternalIsUtile()
    {
        // Returns true unconditionally, whatever the list currently holds.
        return true;
    }

    public override string GetLibelle()
    {
        // The program name is read when the label is requested, not when the step was created.
        return string.Format(Traduction.rs_AjoutETL, _etl.Nom);
    }
}
