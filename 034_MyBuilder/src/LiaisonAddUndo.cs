/*
 * Undoable action that adds a link view model to the multi-report's link list, or removes it on
 * undo. After either change it re-checks the link's own rule and the final report's rule, so their
 * results match the current list.
 */
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class LiaisonAddUndo : UndoRedoBase
{
	
	private readonly LiaisonVM                              _liaison;
	private readonly MultiReportDC                          _multiReportDc;

	public LiaisonAddUndo(LiaisonVM liaison, MultiReportDC multiReportDc)
	{
		_liaison                 = liaison;
		_multiReportDc           = multiReportDc;
	}

	protected override void InternalDo()
	{
		_multiReportDc.Liaisons.Add(_liaison);
		// Both checks run after the list has changed, so they see the link either present or
		// absent.
		_liaison.renameRule.Verifier();
		_multiReportDc.ReportFinalVM.RegleVM.Verifier();
	}

	protected override void InternalUnDo()
	{
		_multiReportDc.Liaisons.Remove(_liaison);
		_liaison.renameRule.Verifier();
		_multiReportDc.ReportFinalVM.RegleVM.Verifier();
	}
	protected override bool InternalIsUtile()
	{
		return true;
	}

	public override string GetLibelle()
	{
        return Traduction.rs_AjouterLiaison;
	}
}
