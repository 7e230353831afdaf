/*
 * Represents one candidate filter report as a checkbox for a dashboard report. Checking adds the
 * filter report to the dashboard's ConditionsDuReport, and unchecking removes it. The checked
 * state is not stored here; it is read from that list each time. Changes go through the undo/redo
 * manager, and each applied change tells the owning FiltreGestionDashboardDC so its tab label
 * count is recomputed. The three display strings are computed once when the row is built.
 */
using System;
using System.Linq.Expressions;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.Mod.Const;
using MyTranslation.FW;
// ReSharper disable ExplicitCallerInfoArgument

namespace MyPage.RUI.VueModele
{
    public sealed class FiltreDashboardVM : SelectedEnabledBaseVM
    {
        #region Fields

        private readonly ReportCenter _reportCenter;

        private readonly FiltreGestionDashboardDC _filtreGestionDashboardDC;

        private readonly ReportCenter _reportCenterDashboard;

        private readonly UndoRedoManager _undoRedoManager;

        private static readonly string nomProprieteIsCheckedUndoRedo;

        private readonly string _typeCondition;

        private readonly string _nomChamp;

        private readonly string _nomCondition;

        #endregion

        #region Constructeurs

        internal FiltreDashboardVM(ReportCenter reportCenter, FiltreGestionDashboardDC filtreGestionDashboardDC, ReportCenter reportCenterDashboard, UndoRedoManager undoRedoManager) : base(null)
        {
            _reportCenter = reportCenter;
            _filtreGestionDashboardDC = filtreGestionDashboardDC;
            _reportCenterDashboard = reportCenterDashboard;
            _undoRedoManager = undoRedoManager;

            _typeCondition = TypeReportHelper.GetLibelle(reportCenter.TypeReport);
            // Takes the first field returned by GetChampsReport. FiltreGestionDashboardDC only
            // builds rows for reports where that call returns exactly one field.
            _nomChamp = reportCenter.GetChampsReport(false, false, true)[0].Nom;
            _nomCondition = reportCenter.Nom;
        }

        #endregion

        static FiltreDashboardVM()
        {
            {
                ParameterExpression __param = Expression.Parameter(typeof(FiltreDashboardVM), Lambdas.Etbf0);

                nomProprieteIsCheckedUndoRedo = ReflexionHelper<FiltreDashboardVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FiltreDashboardVM, bool>>(Expression.Property(__param, typeof(FiltreDashboardVM).GetMethod("get_IsCheckedUndoRedo", new Type[] { })), __param));

            }
        }

        #region Methods

        internal bool IsInCondition()
        {
            return _reportCenterDashboard.ConditionsDuReport.Contains(_reportCenter);
        }

        /// <summary>
        /// Applies a checkbox change. Both the undo/redo command and RefreshVisibility call it.
        /// </summary>
        private void SetIsInCondition(bool value)
        {
            if (value)
            {
                _reportCenterDashboard.ConditionsDuReport.Add(_reportCenter);
            }
            else
            {
                _reportCenterDashboard.ConditionsDuReport.Remove(_reportCenter);
            }

            // The list is changed before this call, so the owner's label count reads the new
            // membership.
            _filtreGestionDashboardDC.NotifyFiltersChanged();

            OnPropertyChanged(nomProprieteIsCheckedUndoRedo);
        }
        #endregion

        #region Properties

        #region Undoable

        public bool IsCheckedUndoRedo
        {
            get
            {
                return IsInCondition();
            }
            set
            {
                // The old value is read from the conditions list at the moment of the set. Undo
                // calls SetIsInCondition again with that value.
                ChangerPropriete<FiltreDashboardVM, bool> undoRedo = new ChangerPropriete<FiltreDashboardVM, bool>(this, (vm, isInCondition) => vm.SetIsInCondition(isInCondition), IsInCondition(), value, Traduction.rs_FiltreTableauDeBord);
                _undoRedoManager.AjouterEtDo(undoRedo);
            }
        }
        #endregion

        internal void RefreshVisibility(Modele modele, ReportExecutableBase reportEnEditionBase)
        {
            // Visible only when this filter belongs to the same model, a report is being edited,
            // and the edited report is not this filter itself. For example, a filter on model 3 is
            // hidden while a model 5 report is edited.
            IsVisible = _reportCenter.Modele.Identifiant == modele.Identifiant && reportEnEditionBase != null && _reportCenter.Identifiant != reportEnEditionBase.Identifiant;

            if (IsVisible)
            {
                // A visible filter also needs a condition field that has a source field; otherwise
                // it is hidden.
                IsVisible = _reportCenter.GetChampCondition()?.ChampSource != null;
            }

            // A hidden filter that was still applied is removed directly, without the undo/redo
            // manager, so this removal is not recorded as an undoable step.
            if (!IsVisible && IsInCondition())
            {
                SetIsInCondition(false);
            }
        }

        public string TypeCondition
        {
            get
            {
                return _typeCondition;
            }
        }

        public string NomChamp
        {
            get
            {
                return _nomChamp;
            }
        }

        public string NomCondition
        {
            get
            {
                return _nomCondition;
            }
        }
        #endregion
    }
}
