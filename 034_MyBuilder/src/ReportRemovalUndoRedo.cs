/*
 * Removes a sub-report from a multi-report and reverses the removal. At construction it records
 * the report's position, the matching group field in the final report's complement, and that
 * field's position. InternalDo also strips the report's detail from every link and keeps each
 * removed detail per link, so that undo can reinsert it.
 */
using MyBuilder.RUI;
using MyBuilder.RUI.Extension;
using MyBuilder.RUI.VueModele;
using MyTranslation.FW;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;
using System.Linq;

internal sealed class ReportRemovalUndoRedo : UndoRedoBase
	{
		private readonly MultiReportDC _multiReportDC;

		private readonly ReportVM _reportVM;

		private readonly int _indexReport;

		private readonly Dictionary<LiaisonVM, LiaisonDetailVM> _liaisonDetailsSupprimes;

		private readonly ChampGroupeComplementVM _champGroupeComplementVM;

		private readonly int _indexChampGroupe;

		internal ReportRemovalUndoRedo(MultiReportDC multiReportDC, ReportVM reportVM)
			: base()
		{
			_multiReportDC = multiReportDC;
			_reportVM = reportVM;
			_indexReport = _multiReportDC.SousReports.IndexOf(_reportVM);
			_liaisonDetailsSupprimes = new Dictionary<LiaisonVM, LiaisonDetailVM>();
			ReportVM reportFinalVM = multiReportDC.ReportFinalVM;
			// The group field is found by the removed report's identifier.
			_champGroupeComplementVM = IdentifiableHelper.GetByIdentifiant(reportFinalVM.SelectedComplementModeleVM.ChampsDestinations.OfType<ChampGroupeComplementVM>(), reportVM.Identifiant);
			_indexChampGroupe = reportFinalVM.SelectedComplementModeleVM.ChampsDestinations.IndexOf((ChampBaseComplementBaseVM)(object)_champGroupeComplementVM);
		}

		protected override void InternalDo()
		{
			_multiReportDC.SousReports.Remove(_reportVM);
			// Indexing [0] requires at least one sub-report to remain after the removal. The first
			// remaining one becomes selected.
			_multiReportDC.SelectionnerReportEtRegenererLiaisons(_multiReportDC.SousReports[0]);
			foreach (LiaisonVM liaison in _multiReportDC.Liaisons)
			{
				LiaisonDetailVM item = liaison.LiaisonDetails.FirstOrDefault((LiaisonDetailVM detail) => detail.Report == _reportVM.ObjetBinded);
				if (item != null)
				{
					// Only links that actually held a detail for this report are remembered.
					_liaisonDetailsSupprimes[liaison] = item;
					liaison.LiaisonDetails.Remove(item);
				}
			}
			ReportVM reportFinalVM = _multiReportDC.ReportFinalVM;
			reportFinalVM.RegleVM.Verifier();
			reportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Remove((ChampBaseComplementBaseVM)(object)_champGroupeComplementVM);
		}

		protected override void InternalUnDo()
		{
			_multiReportDC.SousReports.Insert(_indexReport, _reportVM);
			_multiReportDC.SelectionnerReportEtRegenererLiaisons(_reportVM);
			foreach (LiaisonVM liaison in _multiReportDC.Liaisons)
			{
				if (_liaisonDetailsSupprimes.TryGetValue(liaison, out var value))
				{
					// Each saved detail goes back at the report's former position in SousReports,
					// so detail order is taken to follow sub-report order.
					liaison.LiaisonDetails.Insert(_indexReport, value);
				}
			}
			ReportVM reportFinalVM = _multiReportDC.ReportFinalVM;
			reportFinalVM.RegleVM.Verifier();
			// The group field is reinserted at its recorded position after the rules are
			// rechecked, mirroring the order used in InternalDo.
			reportFinalVM.SelectedComplementModeleVM.ChampsDestinations.Insert(_indexChampGroupe, (ChampBaseComplementBaseVM)(object)_champGroupeComplementVM);
		}

		protected override bool InternalIsUtile()
		{
			return true;
		}

		public override string GetLibelle()
		{
			return string.Format(Traduction.rs_SuppressionReport, _reportVM.Nom);
		}
	}
