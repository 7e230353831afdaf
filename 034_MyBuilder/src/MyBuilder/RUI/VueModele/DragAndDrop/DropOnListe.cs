/*
 * Receives drops onto one of a report's field lists. Fields of the selected complement model and
 * links are copied in, while a field already in a report is moved. IsAllowDrop picks the drag
 * effect from what is being dragged. Dropper turns each dropped item into an undo action, which
 * the report's UndoRedoManager records and runs at once. The report, the EnumFonction and the
 * destination collection are kept as state, and SetReport and SetListeChamps can swap the report
 * and collection so the same target serves another list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyBuilder.RUI.VueModele.DragAndDrop
{
    public sealed partial class DropOnListe : IConteneurDroppable<IList<IChampBaseComplementVM>>, IConteneurDroppable<ChampReportVM>, IConteneurDroppable<IList<ILiaisonVM>>
    {
        /// <summary>
        /// Passed unchanged to every add and move made through this target.
        /// </summary>
        readonly EnumFonction _fonction;
        MyObservableChampReportCollection _champs;
        ReportVM _report;

        public DropOnListe(ReportVM report, EnumFonction fonction, MyObservableChampReportCollection champs)
        {
            _report = report;
            _fonction = fonction;
            _champs = champs;
        }

        public void SetReport(ReportVM report)
        {
            _report = report;
        }

        public void SetListeChamps(MyObservableChampReportCollection champs)
        {
            _champs = champs;
        }

        public DragDropEffects IsAllowDrop(object objet)
        {
            if (objet is IList list)
            {
                // An empty drag list gives Scroll rather than None.
                if (list.Count == 0) return DragDropEffects.Scroll;
                // The kind of a multi-item drag is decided by its first element only, and the
                // whole list is then cast to that element's interface.
                if (list[0] is ChampBaseComplementBaseVM || list[0] is ChampCalculedReportComplementVM)
                    return IsAllowDrop(list.Cast<IChampBaseComplementVM>().ToList());
                if (list[0] is ILiaisonVM)
                    return IsAllowDrop(list.Cast<ILiaisonVM>().ToList());
                return DragDropEffects.None;
            }

            if (objet is ChampReportVM visual)
                return IsAllowDrop(visual);

            return DragDropEffects.None;
        }

        public DragDropEffects IsAllowDrop(ChampReportVM objetADropper)
        {
            return DragDropEffects.Move;
        }

        public DragDropEffects IsAllowDrop(IList<IChampBaseComplementVM> objetADropper)
        {
            // A model field is copied into the report's list; the model keeps it.
            return DragDropEffects.Copy;
        }

        public DragDropEffects IsAllowDrop(IList<ILiaisonVM> objetADropper)
        {
            return DragDropEffects.Copy;
        }

        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            if (objet is IList list && list.Count>0)
            {
                if (list[0] is IChampBaseComplementVM)
                {
                    var champsCalculed = _report.SelectedComplementModeleVM.ChampsCalculed;
                    var champsCalculedReport =_report.SelectedComplementModeleVM.ChampsCalculedReport;
                    var champsDestinations =_report.SelectedComplementModeleVM.ChampsDestinations;
                    // Reference list for the Comparateur that sorts the dropped items: the
                    // calculated fields, then the calculated report fields, then the destination
                    // fields of the selected complement model.
                    var list2 = champsCalculed.Cast<IChampBaseComplementVM>().Concat(champsCalculedReport).Concat(champsDestinations).ToList();
                    // The sorted list is reversed because the typed overload adds every item at
                    // the same index.
                    Dropper(list.Cast<IChampBaseComplementVM>().OrderBy(m => m, new Comparateur<IChampBaseComplementVM>(list2)).Reverse().ToList(), index, draggable); 
                }
                if (list[0] is ILiaisonVM)
                {
                    Dropper(list.Cast<ILiaisonVM>().Reverse().ToList(), index, draggable);
                }
            }

            // A single ChampReportVM, not wrapped in a list, is moved rather than copied.
            if(objet is ChampReportVM visual) Dropper(visual, index, draggable);
        }

        public bool IsReceveurGroupe(object objet)
        {
            return false;
        }

        /// <summary>
        /// Each field becomes its own undo action, and the report rules are checked once, after the
        /// whole batch.
        /// </summary>
        public void Dropper(IList<IChampBaseComplementVM> objet, int index, IConteneurDraggable draggable)
        {
            foreach (var visual in objet)
            {
                _report.UndoRedoManager.AjouterEtDo(_report.AjouterChampsComplement(visual, index, _fonction, _champs));
            }

            _report.GetReportRules().Verifier();
        }

        public void Dropper(ChampReportVM objet, int index, IConteneurDraggable draggable)
        {
            // The move action is built before confirmation so that ConfirmChampMove can inspect
            // it. The second argument is true when the field comes from a different list than this
            // one. Nothing is recorded or run if the move is not confirmed.
            var undoRedoAjoutChampReport = _report.DeplacerChampReport(objet, _fonction, _champs, index);
            if (_report.ConfirmChampMove(objet, objet.GetListeChamps() != _champs, undoRedoAjoutChampReport, _champs, index))
                _report.UndoRedoManager.AjouterEtDo(undoRedoAjoutChampReport);
        }

        public void Dropper(IList<ILiaisonVM> objet, int index, IConteneurDraggable draggable)
        {
            foreach (var visual in objet)
            {
                UndoRedoBase undoRedo = null;
                // Only LiaisonVM and LiaisonDetailVM produce an action; any other ILiaisonVM
                // leaves undoRedo null and is skipped.
                switch (visual)
                {
                    case LiaisonVM liaison:
                        undoRedo = _report.AjouterChampsComplement(liaison, index,
                            _fonction, _champs);
                        break;
                    case LiaisonDetailVM liaisonDetail:
                        undoRedo = _report.AjouterChampsComplement(liaisonDetail, index,
                            _fonction, _champs);
                        break;
                }

                if(undoRedo != null) _report.UndoRedoManager.AjouterEtDo(undoRedo);
            }
        }
    }
}
