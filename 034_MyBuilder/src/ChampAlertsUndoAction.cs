/*
 * Undoable action that empties a field's alert list and restores it. The constructor snapshots the
 * alerts, Do clears the live list and Undo appends the snapshot back. The action counts as useful
 * only while the field view model reports HasAlerte.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.Service;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.MyType;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Helper.WPF;
using MyKernel.RUI.Interface;
using MyKernel.RUI.Mouse;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// Enlever les alertes
/// </summary>
internal sealed class ChampAlertsUndoAction : UndoRedoBase
{
    private readonly ChampReportVM cpsVM;
    private readonly IReadOnlyList<Alerte> alertes;

    public ChampAlertsUndoAction(ChampReportVM cpsVM)
    {
        this.cpsVM = cpsVM;
        // ToList copies the alerts, so clearing the live list in Do leaves this snapshot intact
        // for Undo.
        this.alertes = cpsVM.ObjetBinded.Alertes.ToList();
    }

    protected override void InternalDo()
    {
        this.cpsVM.ObjetBinded.Alertes.Clear();
    }

    protected override void InternalUnDo()
    {
        this.cpsVM.ObjetBinded.Alertes.AddRange(this.alertes);
    }

    protected override bool InternalIsUtile()
    {
        return this.cpsVM.HasAlerte;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
