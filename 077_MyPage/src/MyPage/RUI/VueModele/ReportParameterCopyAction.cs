/*
 * Copies a report's settings from _Origine to _Destination as one undoable step made only of
 * sub-actions. The sub-actions clear the destination's cell fields and both thresholds and then
 * add each origin cell field. They also clear the destination's having and where filter groups and
 * then add each origin filter. The published folder and the model are assigned directly in the
 * constructor. The post steps refresh the filter lists and point the KPI tile at the destination
 * after Do, or back at the origin after undo.
 */
using System.Linq;
using MyCore.FW.Helper;
using DevExpress.Mvvm.Native;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    internal sealed class ReportParameterCopyAction : UndoRedoBase
    {
        private readonly ReportCenterVM _Origine;
        private readonly ReportCenterVM _Destination;
        private readonly ReportKPIDC _tuileReport;

        public ReportParameterCopyAction(ReportCenterVM origine, ReportCenterVM destination, ReportKPIDC source)
        {
            _Origine = origine;
            _Destination = destination;
            _tuileReport = source;

            var colonneBackup = _Destination.ListeChampsCellules;
            AddSousAction(new ViderListeChamp(_Destination, colonneBackup, true, true));
            // The calculated fields that set the KPI's formatting, its thresholds, are emptied with the cells.
            new[] { _Destination.SeuilBas, _Destination.SeuilHaut }.ForEach(_ => AddSousAction(new ViderListeChamp(_Destination, _, false)));
            // Each origin cell field is added with AjouterChampPreference turned off.
            _Origine.ListeChampsCellules.ForEach(_ => AddSousAction(new AjouterChampReport(_, _Origine, _Destination) { AjouterChampPreference = false }));

            // These two assignments take effect as soon as the action is built and do not belong
            // to any sub-action.
            _Destination.SelectedDossierPublied = _Origine.SelectedDossierPublied;
            _Destination.SelectedModelePubliedVM = _Origine.SelectedModelePubliedVM;
            AddSousAction(new SupprimerToutFiltre(_Destination.FiltreHavingBuilder.FiltreGroupe, _Destination));
            AddSousAction(new SupprimerToutFiltre(_Destination.FiltreWhereBuilder.FiltreGroupe, _Destination));
            // For each group, the filter additions are queued after the SupprimerToutFiltre
            // sub-action for that group. Each one adds the result of passing the origin filter's
            // ObjetBinded through Cloneur.Cloner and Convertir.
            _Origine.FiltreHavingBuilder.FiltreGroupe.Liste.ForEach(_ => AddSousAction(new AjouterFiltreBase(_Destination.FiltreHavingBuilder.FiltreGroupe.Liste.Convertir(MyKernel.BI.BI.Helper.Cloneur.Cloner(_.ObjetBinded)), _Destination.FiltreHavingBuilder.FiltreGroupe)));
            _Origine.FiltreWhereBuilder.FiltreGroupe.Liste.ForEach(_ => AddSousAction(new AjouterFiltreBase(_Destination.FiltreWhereBuilder.FiltreGroupe.Liste.Convertir(MyKernel.BI.BI.Helper.Cloneur.Cloner(_.ObjetBinded)), _Destination.FiltreWhereBuilder.FiltreGroupe)));
        }


        protected override void InternalDo()
        {
        }

        protected override void InternalUnDo()
        {
        }

        protected override void InternalPostDo()
        {
            _Destination.UpdateListesFiltres();
            _Destination.RafraichirIndicateursKpi();

            // After Do, the tile is given the destination report. After undo, it is given the
            // origin report again.
            _tuileReport.ApplySelectedReport(_Destination);

            // The first destination cell field is selected, or none if the list is empty.
            _Destination.SelecteurChampReport.SelectedItem = _Destination.ListeChampsCellules.FirstOrDefault();
        }

        protected override void InternalPostUnDo()
        {
            _Destination.UpdateListesFiltres();

            _tuileReport.ApplySelectedReport(_Origine);

            _Destination.SelecteurChampReport.SelectedItem = null;
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return MyTranslation.FW.Traduction.rs_DupliquerParametresVersIndicateurComparaison;
        }
    }
}
