using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using GalroVik.FW;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RPC.Client;

using BindingGroup = GalroVik.RUI.VueModele.BindingGroup;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Sealed view model wrapping a ReportExecutionCellule through VueModeleBase and exposed as
    /// IMyGroupeVM. Its body is empty, so every member required by IMyGroupeVM must already come
    /// from VueModeleBase.
    /// </summary>
    public sealed class MiseAJourReportElementVM : VueModeleBase<ReportExecutionCellule>, IMyGroupeVM
    {
    }
}
