using System.Linq.Expressions;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.BI.MyEnum.Mises_En_Forme;
using MyBuilder.RUI.Interface;
using MyKernel.RUI.VueModele;
using MyOffice.FW.Win.Helper;
using MyTranslation.FW;

/// <summary>
/// View model for a fixed sort zone; all of its behaviour comes from the generic base.
/// </summary>
sealed class TriFixerZoneVM : TriFixerBaseVM<TriFixerZone>
{
    public TriFixerZoneVM(TriFixerZone zone)
      : base(zone)
    {
    }
}
