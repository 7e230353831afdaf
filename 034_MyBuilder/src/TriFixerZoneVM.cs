/*
 * A view model that adapts a TriFixerZone, passing it to the shared base.
 */
using System.Linq.Expressions;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

sealed class TriFixerZoneVM : TriFixerBaseVM<TriFixerZone>
{
    public TriFixerZoneVM(TriFixerZone zone)
      : base(zone)
    {
    }
}
