/*
 * View-model collection that wraps each DashboardBase of the given list in an
 * ExportableDashboardVM. It passes the same extensions view model to every wrapper.
 */
using System.Collections.Generic;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using VelmeRex.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// VueModeleCollection pour les ExportableDashboard à partir des Dashboard
/// </summary>
internal sealed class ExportableDashboardCollection : MyObservableVueModeleCollectionSimpleBase<ExportableDashboardVM, DashboardBase>
{
    private readonly ExportExtensionDashboardsVM _Extensions;

    public ExportableDashboardCollection(List<DashboardBase> qCollection, ExportExtensionDashboardsVM qExtensions) : base(qCollection)
    {
        _Extensions = qExtensions;
    }

    /// <summary>
    /// Each call builds a new wrapper, with null as its second argument.
    /// </summary>
    public override ExportableDashboardVM Convertir(DashboardBase qItem) => new(qItem, null, _Extensions);
}
