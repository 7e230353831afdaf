/*
 * A WPF multi-value converter that holds two flags. Outside code can set IsDatawarehouse, but only
 * the class itself can read it.
 */
using System.Data.Common;
using System.Windows.Data;
using MyData.BI.MetaModele;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class DatawarehouseMultiValueConverter : IMultiValueConverter
{
    private bool _IsDatawarehouse;
    private bool _CheckAlgeBaseType;
    public DatawarehouseMultiValueConverter() { }
    public bool IsDatawarehouse
    {
        // The getter is private, so a binding or XAML setter can assign this flag but cannot read
        // it back.
        private get { return _IsDatawarehouse; }
        set
        {
            _IsDatawarehouse = value;
        }
    }
}
