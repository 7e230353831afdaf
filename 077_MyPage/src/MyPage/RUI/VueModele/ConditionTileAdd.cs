/*
 * Adds a condition tile as one undoable step, and keeps the dashboard's condition list and report
 * associations in line with the tile list. The constructor copies the report associations once and
 * attaches three obsolescence rules: one from the condition, one from the tab and one from the
 * dashboard. After the base step, Do switches the left panel to the Condition tab, inserts the
 * bound condition and registers the associations. Undo repeats the same steps in reverse.
 */
namespace MyPage.RUI.VueModele;

using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class ConditionTileAdd : AjouterElement<TuileVM<ConditionVM, ReportCenter>>
{
    private readonly List<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAssocies)> _reportsCenterAssocies;
    private readonly TuileVM<ConditionVM, ReportCenter>                _tuileVM;

    #region Constructors

    internal ConditionTileAdd(OngletVM ongletVM,
        IEnumerable<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAssocies)> reportsCenterAssocies,
        IList<TuileVM<ConditionVM, ReportCenter>> tuiles,
        TuileVM<ConditionVM, ReportCenter>              tuileVM,
        string                           libelle,
        int                              index = -1) : base(tuiles, tuileVM, libelle, index)
    {
        _tuileVM                      = tuileVM;
        // Copying into a list means the enumerable is read once, so every later Do and Undo works
        // on the same pairs.
        _reportsCenterAssocies = reportsCenterAssocies.ToList();

        AjouterRegle(tuileVM.ItemVM.RegleObsolescenceConditionVM);
        AjouterRegle(ongletVM.RegleObsolescenceOngletVM);
        AjouterRegle(ongletVM.ConstructionDashboardVM.DashboardVM.RegleObsolescenceDashboardVM);
    }

    /// <inheritdoc />
    protected override void InternalDo()
    {
        base.InternalDo();
        _tuileVM.ItemVM.ConstructionDashboardVM.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Condition);
        // The condition goes in one slot before _Index. For example, _Index 3 inserts it at
        // position 2 of Conditions.
        _tuileVM.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Insert(_Index - 1, _tuileVM.ItemVM.ObjetBinded);
        Dashboard.AjouterReportAssocies(_reportsCenterAssocies);
    }

    /// <inheritdoc />
    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        _tuileVM.ItemVM.ConstructionDashboardVM.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Condition);
        // The condition is removed by reference, not by position, so Undo does not depend on
        // _Index.
        _tuileVM.ItemVM.ConstructionDashboardVM.ObjetBinded.Conditions.Remove(_tuileVM.ItemVM.ObjetBinded);
        Dashboard.RetirerReportAssocies(_reportsCenterAssocies);
    }
    #endregion Constructors
}
