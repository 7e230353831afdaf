using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// A condition tile of the dashboard builder: a condition report of the dashboard, edited in the
    /// report designer or removed through ConstructionDashboardVM, with its obsolete-elements rule.
    /// </summary>
    public sealed class ConditionVM : SelectedBaseVM<ReportCenter>, INom, ICommands
    {
        private readonly TuileVM<ConditionVM, ReportCenter> _tuile;
        private readonly RegleObsolescenceConditionVM _regleObsolescenceConditionVM;

        internal ConditionVM(ReportCenter condition, ISelecteur selecteur, ConstructionDashboardVM constructionDashboardVM, TuileVM<ConditionVM, ReportCenter> tuile)
            : base(condition, selecteur)
        {
            ConstructionDashboardVM = constructionDashboardVM;
            _tuile = tuile;
            Commands = new ObservableCollection<TypedCommandVM>
            {
                new TypedCommandVM(EnumTypeCommand.Modification, () => constructionDashboardVM.ConditionValide(this), () => constructionDashboardVM.EditerConditionAsync(this)),
                new TypedCommandVM(EnumTypeCommand.Suppression, () => constructionDashboardVM.ConditionSelectionnee(_tuile), () => constructionDashboardVM.SupprimerConditionTuile(_tuile)),
            };
            _regleObsolescenceConditionVM = new RegleObsolescenceConditionVM(this);
            _regleObsolescenceConditionVM.Verifier();
        }

        internal ConstructionDashboardVM ConstructionDashboardVM { get; }

        /// <summary>The tile that shows this condition in the builder's list.</summary>
        internal TuileVM<ConditionVM, ReportCenter> cdx => _tuile;

        public string Nom => ObjetBinded.Nom;

        public bool IsEnErreurModele => ObjetBinded.IsEnErreurModele;

        public RegleObsolescenceConditionVM RegleObsolescenceConditionVM => _regleObsolescenceConditionVM;

        public ObservableCollection<TypedCommandVM> Commands { get; }
    }
}
