/*
 * Declares a sealed view-model whose base VueModeleBase is closed over ReportExecutionCellule, and
 * which also implements IMyGroupeVM. It declares no members, so whatever that interface requires
 * must be supplied by the base class or by the interface itself.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.Page;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Globalisation.Core;
using MyKernel.BI.BI.Interface.Applying.Core;
using MyKernel.BI.BI.Interface.Applying.Report;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Element;
using GalroVik.FW;
using GalroVik.FW.Components;
using GalroVik.FW.Element;
using GalroVik.FW.Element.All;
using GalroVik.RC.RC.Message.Split;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Element;
using GalroVik.RUI.VueModele.Element.All;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RPC.Client;
using MyKernel.RUI.VueModele.Ouvrable;
using MyKernel.RUI.VueModele.Page;

using BindingGroup = GalroVik.RUI.VueModele.BindingGroup;
using MyKernel.BI.BI.Interface.Applying.Core;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Instances can be used wherever an IMyGroupeVM is expected, with their typed behavior coming
    /// from the base.
    /// </summary>
    public sealed class MiseAJourReportElementVM : VueModeleBase<ReportExecutionCellule>, IMyGroupeVM
    {
    }
}
