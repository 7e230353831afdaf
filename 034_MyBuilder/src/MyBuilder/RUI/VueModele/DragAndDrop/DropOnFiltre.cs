using System.Collections;
using System.Windows;
using System.Windows.Controls;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Interface;
using MyBuilder.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;

#if FULLETREELECTRON
using MyCore.FW.Interface;
using MyCore.FW.Utile;
#else
using MyException.FW.Interface;
#endif

namespace MyBuilder.RUI.VueModele.DragAndDrop
{
    public sealed class DropOnFiltre : IDroppablePreview<ChampComplementVM>, IDroppablePreview<ChampReportVM>, IDroppablePreview<LiaisonVM>, IDroppablePreview<LiaisonDetailVM>
    {
        readonly bool _isAgreged;
        ReportVM _report;
        Point _lastPositionConnue;

        public DropOnFiltre(ReportVM report, bool isAgreged)
        {
            _isAgreged = isAgreged;
            Report = report;
        }

        public ReportVM Report
        {
            private get { return _report; }
            set
            {
                _report = value;
            }
        }

        public DragDropEffects IsAllowDrop(object objet)
        {
            object internaleobjet;
            if (objet is IList list) internaleobjet = list.Count == 1 ? list[0] : DragDropEffects.None;
            else internaleobjet = objet;

            if (internaleobjet is ChampComplementVM visualComplement) return IsAllowDrop(visualComplement);
            if (internaleobjet is ChampReportVM visualreport) return IsAllowDrop(visualreport);
            if (internaleobjet is LiaisonVM liaison) return IsAllowDrop(liaison);
            if (internaleobjet is LiaisonDetailVM liaisonDetail) return IsAllowDrop(liaisonDetail);
            return DragDropEffects.None;
        }

        public DragDropEffects IsAllowDrop(ChampComplementVM objetADropper)
        {
            return DragDropEffects.Copy;
        }

        public DragDropEffects IsAllowDrop(ChampReportVM objetADropper)
        {
            return DragDropEffects.Copy;
        }

        public DragDropEffects IsAllowDrop(LiaisonVM objetADropper)
        {
            return DragDropEffects.Copy;
        }

        public DragDropEffects IsAllowDrop(LiaisonDetailVM objetADropper)
        {
            return DragDropEffects.Copy;
        }

        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            object internaleobjet;
            if (objet is IList list) internaleobjet = list.Count == 1 ? list[0] : null;
            else internaleobjet = objet;

            switch (internaleobjet)
            {
                case ChampComplementVM visual:
                    Dropper(visual, index, draggable);
                    break;
                case ChampReportVM reportVM:
                    Dropper(reportVM, index, draggable);
                    break;
                case LiaisonVM liaison:
                    Dropper(liaison, index, draggable);
                    break;
                case LiaisonDetailVM liaisonDetail:
                    Dropper(liaisonDetail, index, draggable);
                    break;
            }
        }

        public bool IsReceveurGroupe(object objet)
        {
            return false;
        }

        public void Dropper(ChampComplementVM objet, int index, IConteneurDraggable draggable)
        {
            if (_isAgreged)
                Report.FiltreHavingBuilder.NouveauFiltre_Execute(objet.ObjetBinded);
            else
                Report.FiltreWhereBuilder.NouveauFiltre_Execute(objet.ObjetBinded);
        }

        public void Dropper(ChampReportVM objet, int index, IConteneurDraggable draggable)
        {
            if (_isAgreged)
                Report.FiltreHavingBuilder.NouveauFiltre_Execute((Champ)objet.ObjetBinded);
            else
                Report.FiltreWhereBuilder.NouveauFiltre_Execute((Champ)objet.ObjetBinded);
        }

        public void Dropper(LiaisonVM objet, int index, IConteneurDraggable draggable)
        {
            if (_isAgreged)
                Report.FiltreHavingBuilder.NouveauFiltre_Execute(objet.ObjetBinded.GetChamp());
            else
                Report.FiltreWhereBuilder.NouveauFiltre_Execute(objet.ObjetBinded.GetChamp());
        }

        public void Dropper(LiaisonDetailVM objet, int index, IConteneurDraggable draggable)
        {
            if (_isAgreged)
                Report.FiltreHavingBuilder.NouveauFiltre_Execute(objet.ObjetBinded.Champ);
            else
                Report.FiltreWhereBuilder.NouveauFiltre_Execute(objet.ObjetBinded.Champ);
        }

       

        public Point LastPositionConnue
        {
            get => _lastPositionConnue;
            set => _lastPositionConnue = value;
        }

        public void SetReceveur(object objet)
        {
            return;
        }
    }
}
