/*
 * Holds two undoable actions on a tab's layout. ReportAssociationAction adds Report to
 * ReportAssocie's associated reports, or removes it, depending on _Ajouter, and undo does the
 * opposite. Both directions refresh the associated bloc's sub-reports, and the post steps re-check
 * the card rules of both blocs. AddRowAction adds one row to an OngletVM. Its constructor stores
 * the row counts and the selection and queues position sub-actions for the blocs that sit at or
 * below the insert row. Do and UnDo clear the selection and set Lignes, and the post steps rebuild
 * Blocs and call RefaireSelection.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.RUI.VueModele;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    internal sealed class ReportAssociationAction : UndoRedoBase // Ajouter Report associe
    {
        private readonly ReportCenter Report;
        private readonly ReportCenter ReportAssocie;
        private readonly BlocVM blocReport;
        private readonly BlocVM blocReportAssocie;
        private readonly bool _Ajouter;
        private readonly bool _IsConditionnel;
        /// <summary>
        /// When this is null, no property change is raised for a sub-report view model.
        /// </summary>
        private readonly SousReportEsclaveVM? _SousReportEsclaveVM;

        internal ReportAssociationAction(ReportCenter pReport, ReportCenter pReportAssocie, BlocVM pblocReport, BlocVM pblocReportAssocie, bool pAjouter, bool plibelleCondition, SousReportEsclaveVM? psousReportEsclaveVM = null)
        {
            Report = pReport;
            ReportAssocie = pReportAssocie;
            blocReport = pblocReport;
            blocReportAssocie = pblocReportAssocie;
            _Ajouter = pAjouter;
            // This flag only chooses between the condition labels and the detail labels in
            // GetLibelle.
            _IsConditionnel = plibelleCondition;
            _SousReportEsclaveVM = psousReportEsclaveVM;
        }

        protected override void InternalDo()
        {
            if (_Ajouter)
            {
                ReportAssocie.AjouterReportAssocie(Report);
            }
            else
            {
                ReportAssocie.RetirerReportAssocie(Report);
            }
            // The associated bloc's sub-reports are refreshed after every change so that it shows
            // the new association list.
            blocReportAssocie.RafraichirSousReports();
            _SousReportEsclaveVM?.RaiseChangedProperties();
        }

        protected override void InternalPostDo()
        {
            base.InternalPostDo();
            // blocReport may be null and is then skipped, but blocReportAssocie is used without a
            // check and must be set.
            blocReport?.RegleCarte.Verifier();
            blocReportAssocie.RegleCarte.Verifier();
        }

        protected override void InternalUnDo()
        {
            if (_Ajouter)
            {
                ReportAssocie.RetirerReportAssocie(Report);
            }
            else
            {
                ReportAssocie.AjouterReportAssocie(Report);
            }
            blocReportAssocie.RafraichirSousReports();
            _SousReportEsclaveVM?.RaiseChangedProperties();
        }

        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();
            blocReport?.RegleCarte.Verifier();
            blocReportAssocie.RegleCarte.Verifier();
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            // Four labels cover the cases: conditional add or removal, and detail add or removal.
            if (_IsConditionnel)
            {
                if (!_Ajouter)
                {
                    return Traduction.rs_RetraitConditionReport;
                }
                return Traduction.rs_AjoutConditionReport;

            }
            if (!_Ajouter)
            {
                return Traduction.rs_RetraitDetailReport;
            }
            return Traduction.rs_AjoutDetailReport;
        }
    }

    internal sealed partial class AddRowAction : UndoRedoBase
    {
        private readonly OngletVM _Onglet;
        private readonly int _IndexLigne;
        private readonly int _CountLigne;
        private readonly SelecteurMultiple<IBlocVM> _Selecteur;
        private readonly List<IBlocVM> _SelectionEstce;

        internal AddRowAction(OngletVM onglet, int indexLignePourAjout, SelecteurMultiple<IBlocVM> pSelecteur)
        {
            _Onglet = onglet;
            _Selecteur = pSelecteur;
            // _IndexLigne holds the row count before the add and is used by undo. With 4 rows, Do
            // sets Lignes to 5 and undo sets it back to 4.
            _IndexLigne = onglet.Lignes;
            _CountLigne = onglet.Lignes + 1;
            // The selection is copied here because Do and UnDo clear it through the selector.
            _SelectionEstce = _Selecteur.SelectedItems.ToList();
            // Only BlocVM instances in the tab's Blocs are considered for repositioning.
            foreach (var bloc in _Onglet.Blocs.OfType<BlocVM>().Where(elem => elem.ObjetBinded.Ligne >= indexLignePourAjout))
            {
                if (bloc.ObjetBinded.Ligne >= indexLignePourAjout)
                {
                    // A bloc starting at or below the insert row moves down one row, with column
                    // and spans unchanged. For an insert at row 2, a bloc at Ligne 3 moves to
                    // Ligne 4.
                    AddSousAction(new BlocPositionUndoRedo((BlocVM)bloc, bloc.ObjetBinded.Ligne + 1, bloc.ObjetBinded.Colonne, bloc.ObjetBinded.LigneSpan, bloc.ObjetBinded.ColonneSpan));
                }
                else
                {
                    if (((bloc.ObjetBinded.Ligne + bloc.ObjetBinded.LigneSpan) - 1) >= indexLignePourAjout)
                    {
                        AddSousAction(new BlocPositionUndoRedo((BlocVM)bloc, bloc.ObjetBinded.Ligne, bloc.ObjetBinded.Colonne, bloc.ObjetBinded.LigneSpan + 1, bloc.ObjetBinded.ColonneSpan));
                    }
                }
            }
        }

        protected override void InternalDo()
        {
            _Selecteur.Deselectionner(true);
            _Onglet.Lignes = _CountLigne;
        }

        protected override void InternalPostDo()
        {
            base.InternalPostDo();
            // Blocs is rebuilt after the base post step, and RefaireSelection then runs on the
            // rebuilt collection.
            _Onglet.Blocs.PeuplerCollection();
            RefaireSelection();
        }

        protected override void InternalUnDo()
        {
            _Selecteur.Deselectionner(true);
            _Onglet.Lignes = _IndexLigne;
        }

        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();
            _Onglet.Blocs.PeuplerCollection();
            RefaireSelection();
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return Traduction.rs_AjoutLigne;
        }
    }
}
