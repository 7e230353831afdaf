using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.ComponentModel;
using System.Windows.Input;

namespace MyData.RUI.VueModele.Interface;

/// <summary>
/// VM propres aux tables utilisées dans le projet
/// </summary>
public interface ITableVM : IVueModeleBase<Table>, INotifyPropertyChanged
{
    /// <summary>
    /// Range-add collection, so a table's fields can be loaded without one notification per item.
    /// </summary>
    ObservableCollectionAddRange<ChampBaseTableBaseVM> Champs { get; }
    ICommand VoirValeurChampCommand { get; }
    ICommand ChampDoubleClickCommand { get; }
}
