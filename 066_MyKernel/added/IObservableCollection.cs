using System.Collections;
using System.Collections.Specialized;

namespace MyKernel.RUI.VueModele.Interface;

/// <summary>
/// An observable list of view models seen without its item type (the schedules of a program list).
/// </summary>
public interface IObservableCollection : IList, INotifyCollectionChanged
{
}
