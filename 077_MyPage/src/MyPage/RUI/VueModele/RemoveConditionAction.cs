/*
 * Removes a condition tile as an undoable step on top of SupprimerElement. Building the action
 * takes the condition out of every report's ConditionsDuReport and registers the tab's and the
 * dashboard's obsolescence rules. Do removes the tile, switches the left panel to the Condition
 * tab and removes the condition model from the dashboard's Conditions. UnDo puts it back at its
 * stored index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    internal sealed class RemoveConditionAction : SupprimerElement<TuileVM<ConditionVM, ReportCenter>>
    {
        private readonly TuileVM<ConditionVM, ReportCenter> _condition;

        public RemoveConditionAction(OngletVM onglet, IList<TuileVM<ConditionVM, ReportCenter>> conditions, TuileVM<ConditionVM, ReportCenter> condition, string libelle) : base(conditions, condition, libelle)
        {
            _condition = condition;
            // This detachment runs once, when the action is built, and is outside InternalDo and
            // InternalUnDo.
            foreach (var report in _condition.ItemVM.ConstructionDashboardVM.ObjetBinded.EnumererReportsEtConditions())
            {
                // A report filtered by the condition holds it among its conditions.
                report.ConditionsDuReport.Remove(_condition.ItemVM.ObjetBinded);
            }
            AjouterRegle(onglet.RegleObsolescenceOngletVM);
            AjouterRegle(onglet.ConstructionDashboardVM.DashboardVM.RegleObsolescenceDashboardVM);
        }

        protected override void InternalDo()
        {
            base.InternalDo();
            _condition.ItemVM.ConstructionDashboardVM.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Condition);
            _condition.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Remove(_condition.ItemVM.ObjetBinded);
        }

        protected override void InternalUnDo()
        {
            base.InternalUnDo();
            _condition.ItemVM.ConstructionDashboardVM.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Condition);
            var Item = _IndexElement;
            // The insert index is capped at the current count: a stored index of 5 with 3
            // conditions inserts at 3, which is the end.
            if (_condition.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Count < _IndexElement)
            {
                Item = _condition.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Count;
            }
            _condition.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Insert(Item, _condition.ItemVM.ObjetBinded);
        }
    }
}
