/*
 * Moves the detail that belongs to one report within a link's ordered detail list. Its current
 * index is captured at construction so that undo can move it back.
 */
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using System.Linq;
using MyKernel.RUI.UndoRedo;

internal sealed class LiaisonDetailMoveUndoRedo : UndoRedoBase
	{
		private readonly LiaisonVM _liaisonVM;

		private readonly int _nouvelIndex;

		private readonly int _ancienIndex;

		public LiaisonDetailMoveUndoRedo(LiaisonVM liaisonVM, ReportVM reportVM, int nouvelIndex)
			: base()
		{
			_liaisonVM = liaisonVM;
			_nouvelIndex = nouvelIndex;
			// First throws if the link has no detail for this report. The index is taken now, so
			// later reordering is not seen.
			LiaisonDetailVM liaisonDetailVM = liaisonVM.LiaisonDetails.First((LiaisonDetailVM detail) => detail.Report == reportVM.ObjetBinded);
			_ancienIndex = liaisonVM.LiaisonDetails.IndexOf(liaisonDetailVM);
		}

		protected override void InternalDo()
		{
			_liaisonVM.LiaisonDetails.Move(_ancienIndex, _nouvelIndex);
		}

		protected override void InternalUnDo()
		{
			_liaisonVM.LiaisonDetails.Move(_nouvelIndex, _ancienIndex);
		}

		protected override bool InternalIsUtile()
		{
			// A move to the same index is not recorded.
			return _nouvelIndex != _ancienIndex;
		}

		public override string GetLibelle()
		{
			return string.Empty;
		}
	}
