/*
 * Wraps a ComplementModele inside a multi-report view model. The constructor records whether the
 * model is one of the multi-report's complement models and keeps the multi-report as parent. It
 * then labels the header and description with the complement category. ChampsComplementVM turns
 * each field of the model into a view model linked back to this instance.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.MessageEngine;
using MyBuilder.RUI.VueModele.AgregationRegleVM;
using MyBuilder.RUI.VueModele.BaseCharte;
using MyBuilder.RUI.VueModele.BaseCharte.Interface;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using static System.Resources.ResXFileRef;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// ViewModel d'un ComplementModele
    /// </summary>
    public sealed partial class ComplementModeleVM : VueModeleBase<ComplementModele>
    {
        #region Fields

        #endregion


        #region Constructeur

        /// <summary>
        /// Nothing is cached: each enumeration converts every ChampComplements item again and sets
        /// its Parent, so enumerating twice runs the conversion twice.
        /// </summary>
        public IEnumerable<IChampBaseComplementVM> ChampsComplementVM
        {
            get
            {
                foreach (var o in Modele.ChampComplements)
                {
                    // Every item must be an IChampBaseComplement, and the converted result must be
                    // an IChampBaseComplementVM, because Parent is set on it on the next line.
                    var champv = ((IChampBaseComplement)o).ConvertToVueModele() as IChampBaseComplementVM;
                    champv.Parent = this;
                    yield return champv;
                }
                    

            }
        }

        /// <summary>
        /// Constructeur pour memoriser les indispensables
        /// </summary>
        /// <param name="modele"></param>
        /// <param name="multiReportVM"></param>
        public ComplementModeleVM(ComplementModele modele, MultiReportVM multiReportVM)
            : base(modele)
        {
            // Compares this model against the models of the multi-report's three complements; the flag is set
            // when it matches any one of them.
            bool indefini1 = modele == multiReportVM.ComplementSulfurisationMesure?.Modele;
            bool indefini2 = modele == multiReportVM.ComplementSulfurisationSeuil?.Modele;
            bool indefini3 = modele == multiReportVM.ComplementSulfurisationRenomme?.Modele;
            // A complement left null on the multi-report gives a null Modele and so no match for a
            // non-null modele; multiReportVM itself must be non-null because it is read directly.
            this.hasComplementSulfurisation = indefini1 || indefini2 || indefini3;
            this.ParentMultiReport = multiReportVM;


            // Header and description get the same category label, so both show under the
            // complement category.
            this.Entete.Header = ReportVM.CategorieComplement;
            this.Description.Header = ReportVM.CategorieComplement;


        }
        #endregion


        #region Methodes privees

        #endregion
    }
}
