/*
 * Undoable action that combines the active report with another report into a new multi-report,
 * crossed or consolidated depending on a flag. The constructor does all the preparation. It builds
 * the multi-report and gets names from ProposerNomPourReport, whose second result can set
 * IsAborted and end construction early. If not aborted, it creates the MultiReportDC and registers
 * an AddReportUndoRedo sub-action for the second report. Do installs the multi-report in the
 * manager, PostDo selects the added report, and UnDo redisplays the report held before the
 * addition.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class SubReportAddUndo : UndoRedoBase
{
	#region VariablesMembres
	private readonly   ReportExecutableBase                  _monReportAvantAjout;
	private readonly   ReportExecutableBase                  _monReportApresAjout;
	private readonly   ReportExecutableBase                  _monSousReport;
	private readonly   IReportAffichable                     _gestionnaireReportHandler;
	private readonly   ReportContext2                        _managerReportVM;
	private readonly   bool                                  _isConsolider;
	private readonly   MultiReportDC                         _multiReportDCApresAjout;
	private readonly   string                                _nomGroupeMultiReport;
	#endregion
	public SubReportAddUndo(ReportExecutableBase reportAvantAjout, ReportExecutableBase sousReport, IReportAffichable gestionnaireReportHandler, IManagerReport managerReportBI, ReportContext2 managerReportVM, bool isConsolider)
	{
		// Proposed as the name whenever a report has no title.
		_nomGroupeMultiReport    = string.Format(Traduction.rs_SousReport.ToUpper(), "S");
		_gestionnaireReportHandler = gestionnaireReportHandler;
		_isConsolider              = isConsolider;
		_monReportAvantAjout        = reportAvantAjout;
		_monSousReport             = sousReport;
		// The incoming report is marked as a sub-report before any abort check, so it stays marked
		// even when the action is aborted.
		sousReport.IsSousReport  = true;
		_managerReportVM           = managerReportVM;
		// The result of Cloner, not _monReportAvantAjout itself, is flagged and added to the
		// multi-report. The stored report is what UnDo shows again.
		var reportAvantAjoutClone    = Cloneur.Cloner(_monReportAvantAjout);
		reportAvantAjoutClone.IsMultiReport = false;
		
		var nomReport = Traduction.rs_MultiReport;
		_monReportApresAjout = FabriqueReportAndCo.Fabriquer<ReportBuilder>(managerReportBI, nomReport);
		_monReportApresAjout.IsMultiReport = true;
		_monReportApresAjout.IsConsolidation = isConsolider;
		reportAvantAjoutClone.IsSousReport = true;
		// The current report is added as a sub-report here only in the field-view state.
		if (managerReportVM.ReportVM.EtatVisualisationBuilder == EnumEtatVisualisationBuilder.VueChamp)
		{
			var (item1, item2) = MultiReportUndoRedoHelper.ProposerNomPourReport(_monReportApresAjout, Traduction.rs_NomDuReportEnCours, reportAvantAjoutClone.HasTitre() ? reportAvantAjoutClone.ProprieteGenerale.TitreReport.TexteOrigine : _nomGroupeMultiReport, isConsolider);
			reportAvantAjoutClone.Nom = item1;
			// Aborting here returns before the second naming, so no MultiReportDC is built and no
			// sub-action is registered.
			IsAborted  = item2;
			
			if (IsAborted)
			{
				return;
			}
			_monReportApresAjout.SousReportList.Add(reportAvantAjoutClone);
			GenerateurIdentifiant.GenererEtModifierId(_monReportApresAjout, reportAvantAjoutClone, true, string.Empty);
		}
		
		
		// The second report is named the same way, using its title when it has one.
		var (nom, isAbortProcessus) = MultiReportUndoRedoHelper.ProposerNomPourReport(_monReportApresAjout, Traduction.rs_NomDuReportAjouted, _monSousReport.HasTitre() ? _monSousReport.ProprieteGenerale.TitreReport.TexteOrigine : _nomGroupeMultiReport, isConsolider);
		_monSousReport.Nom = nom;
		IsAborted          = isAbortProcessus;
		if (IsAborted)
		{
			return;
		}
		// The source is attached before the MultiReportDC is built from this report.
		_monReportApresAjout.AffecterSource(new SourceMultiReport(_monReportApresAjout));
		_multiReportDCApresAjout = new MultiReportDC(_managerReportVM, _monReportApresAjout, false, null);
		AddSousAction(new AddReportUndoRedo(_multiReportDCApresAjout, _managerReportVM, _monSousReport));
		// The second argument is true when the report before the addition was not already a
		// multi-report.
		managerReportVM.Preference.AppliquerPreference(_monReportApresAjout, !_monReportAvantAjout.IsMultiReport);
	}

	protected override void InternalDo()
	{
		(_monReportApresAjout.Modele as ModeleMultiReport)?.SetReport(_monReportApresAjout);
		// The DC is assigned first because RegenererLiaisons is called on the manager's current
		// MultiReport.
		_managerReportVM.MultiReport = _multiReportDCApresAjout;
		_managerReportVM.MultiReport.RegenererLiaisons();
	}

	protected override void InternalPostDo()
	{
		base.InternalPostDo();
		// Selects the first sub-report whose name equals the added report's name, or passes null
		// if none matches.
		_managerReportVM.MultiReport.ApplySelectedReport(_managerReportVM.MultiReport.SousReports.FirstOrDefault(z => z.Nom == _monSousReport.Nom));
	}

	protected override void InternalUnDo()
	{
		(_monReportAvantAjout.Modele as ModeleMultiReport)?.SetReport(_monReportAvantAjout);
		// Redisplays the pre-addition report through the display handler.
		_gestionnaireReportHandler.AfficherReport(_monReportAvantAjout, false, null);
	}

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
	{
		// The undo label differs for crossing and for consolidating.
		if (!_isConsolider)
		{
			return Traduction.rs_CroiserAvecReportActif;
		}

		return Traduction.rs_ConsoliderAvecReportActif;
	}
}
