/*
 * Change-notifying contract exposing an observable TypedCommandVM collection, with the same
 * members as ICommands.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MyKernel.RUI.VueModele.Interface;

public interface IListeTypedCommandVM : INotifyPropertyChanged
{
    ObservableCollection<TypedCommandVM> Commands { get; }
}
