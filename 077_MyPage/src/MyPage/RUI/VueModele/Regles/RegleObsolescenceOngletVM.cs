/*
 * Checks one tab for obsolete content. The tab passes only when each of its BlocVM blocks holds
 * its block obsolescence rule in Regles, and each condition tile holds its condition obsolescence
 * rule in its item's Regles.
 */
using MyPage.RUI.VueModele.MyDashboardVM;
using VelmeRex.BI.Classe;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Regles;
using System;
using System.Linq;
using MyPage.RUI;
namespace MyPage.RUI.VueModele.Regles
{
    public sealed class RegleObsolescenceOngletVM: RegleBase
    {
        private readonly OngletVM ongletVM;

        internal RegleObsolescenceOngletVM(OngletVM onglet)
        {
            this.ongletVM = onglet;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            // Récupérer tous les blocs de l'onglet
            var blocs = ongletVM.Blocs.OfType<BlocVM>();
            // Condition tiles are read from the tab's dashboard construction, not from the tab
            // itself.
            var listeConditions = ongletVM.ConstructionDashboardVM.ListeTuilesConditionsVM;

            // OfType skips blocks of other types. Empty block or tile lists count as respected.
            IsRespected = blocs.All(b => b.Regles.Contains(b.RegleObsolescenceBlocVM)) && listeConditions.Tuiles.All(t => t.ItemVM.Regles.Contains(t.ItemVM.RegleObsolescenceConditionVM)) ;
            if (!IsRespected) Description = MyTranslation.FW.Traduction.rs_CetOngletContientElementsObsoletes;
        }
    }
}
