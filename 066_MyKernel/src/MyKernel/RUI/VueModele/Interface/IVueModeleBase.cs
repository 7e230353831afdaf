/*
 * Change-notifying contract exposing a covariant bound object of type T.
 */
using System.ComponentModel;

namespace MyKernel.RUI.VueModele.Interface;

public interface IVueModeleBase<out T> : INotifyPropertyChanged
{
    T ObjetBinded { get; }
}
