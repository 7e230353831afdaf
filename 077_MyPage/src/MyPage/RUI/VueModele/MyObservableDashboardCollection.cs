/*
 * Builds the top level of the dashboard tree from a list of DashboardBase objects, wrapping
 * dashboards and groups in their own view models, and then sorts it. Sorting applies one comparer
 * to the top level and to the list inside each top-level group.
 */
using System.Linq;
using VelmeRex.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// C'est uniquement la collection des dashboards
    /// </summary>
    public sealed class MyObservableDashboardCollection : MyObservableVueModeleCollectionSimpleBase<IDashboardBaseVM<DashboardBase>, DashboardBase>
    {
        #region Fields

        private readonly ISelecteur _selecteur;

        private readonly ProjetPageDC _projetPageDc;

        #endregion

        #region Constructor

        /// <summary>
        /// The fields Convertir reads are set before PeuplerCollection runs.
        /// </summary>
        internal MyObservableDashboardCollection(List<DashboardBase> dashboards, ProjetPageDC projetPageDc, ISelecteur selecteur) : base(dashboards)
        {
            _selecteur = selecteur;
            _projetPageDc = projetPageDc;

            PeuplerCollection();
            TrierDashboards();
        }
        #endregion

        #region Override

        /// <summary>
        /// Items here sit at the top level, so they get a null parent. A DashboardBase that is
        /// neither a Dashboard nor a DashboardGroupe throws, with the object in the message.
        /// </summary>
        public override IDashboardBaseVM<DashboardBase> Convertir(DashboardBase objet)
        {
            switch (objet)
            {
                case Dashboard dashboard:
                    return new DashboardVM(dashboard, null, _projetPageDc, _selecteur);
                case DashboardGroupe dashboardGroupe:
                    return new DashboardGroupeVM(dashboardGroupe, null, _projetPageDc, _selecteur);
                default:
                    throw new MyCore.FW.Classe.InterneException($"MyObservableDashboardCollection.Convertir : {objet}");
            }
        }

        #endregion


        #region Methods

        internal void TrierDashboards()
        {
            DashboardComparer trieur = new DashboardComparer();

            this.Trier(trieur);

            // Only groups placed directly in this collection get their contents sorted. The loop
            // runs over a snapshot taken with ToList.
            foreach (DashboardGroupeVM model in this.OfType<DashboardGroupeVM>().ToList())
            {
                model.Liste.Trier(trieur);
            }
        }

        #endregion
    }
}
