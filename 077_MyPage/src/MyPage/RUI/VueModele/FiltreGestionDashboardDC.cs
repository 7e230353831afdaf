/*
 * Holds the filter rows offered for one dashboard report and builds the filter tab's label from
 * how many rows are checked. Each row gets this object as its owner and calls NotifyFiltersChanged
 * after every change, so the label is refreshed. RefreshFilters forwards the current model and
 * edited report to each row, and rows may hide and uncheck themselves there.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.Mod.Const;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    public sealed class FiltreGestionDashboardDC : VueModeleBase
    {
        #region Fields
        private static readonly string nomProprieteFiltresLibelleOnglet;

        private readonly MyObservableCollectionSimple<FiltreDashboardVM> _filtres;
        #endregion

        #region Constructeurs
        internal FiltreGestionDashboardDC(ReportCenter report, System.Collections.Generic.IEnumerable<ReportCenter> reportCenters, UndoRedoManager undoRedoManager)
        {
            // Keeps only drop-down list reports that return exactly one field, which is the field
            // each row reads its name from. The report argument is the dashboard whose conditions
            // the rows edit.
            _filtres = new MyObservableCollectionSimple<FiltreDashboardVM>(reportCenters.Where(reportCenter => reportCenter.TypeReport == EnumTypeReport.ListeDeroulante && reportCenter.GetChampsReport(false, false, true).Count == 1).Select(reportCenter => new FiltreDashboardVM(reportCenter, this, report, undoRedoManager)));
        }
        #endregion

        static FiltreGestionDashboardDC()
        {
            {
                ParameterExpression __param = Expression.Parameter(typeof(FiltreGestionDashboardDC), Lambdas.Etbf0);

                nomProprieteFiltresLibelleOnglet = ReflexionHelper<FiltreGestionDashboardDC>.GetNomMembreAvecAjout(Expression.Lambda<Func<FiltreGestionDashboardDC, string>>(Expression.Property(__param, typeof(FiltreGestionDashboardDC).GetMethod("get_FiltresLibelleOnglet", new Type[] { })), __param));

            }
        }

        #region Methods

        internal void RefreshFilters(Modele modele, ReportExecutableBase reportEnEditionBase)
        {
            // Each row may uncheck itself here, and that calls NotifyFiltersChanged again.
            foreach (FiltreDashboardVM filtre in Filtres)
            {
                filtre.RefreshVisibility(modele, reportEnEditionBase);
            }
        }
        #endregion

        #region Properties
        public string FiltresLibelleOnglet
        {
            get
            {
                // Counts rows whose filter is currently in the dashboard's conditions by querying
                // each row. For example, 2 checked rows fill 2 into the translated format.
                return string.Format(Traduction.rs_FiltresTableauDeBordX, Filtres.Count(filtre => filtre.IsCheckedUndoRedo));
            }
        }

        internal void NotifyFiltersChanged()
        {
            // Only the label is notified. The rows collection itself does not change after
            // construction.
            OnPropertyChanged(nomProprieteFiltresLibelleOnglet);
        }

        public MyObservableCollectionSimple<FiltreDashboardVM> Filtres
        {
            get
            {
                return _filtres;
            }
        }
        #endregion
    }
}
