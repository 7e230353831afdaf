/*
 * Change-notifying contract exposing an observable collection of TypedCommandVM items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MyKernel.RUI.VueModele.Interface;

public interface ICommands : INotifyPropertyChanged
{
    ObservableCollection<TypedCommandVM> Commands { get; }
}
