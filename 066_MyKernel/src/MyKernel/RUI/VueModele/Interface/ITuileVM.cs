/*
 * Tile contract that is selectable, openable, named and carries commands, with an add-tile flag
 * and edit and delete commands.
 */
using System.ComponentModel;
using System.Windows.Input;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;

namespace MyKernel.RUI.VueModele.Interface;

public interface ITuileVM : ISelectable, IOuvrable, INom, ICommands, INotifyPropertyChanged
{
    bool IsTuileAjout { get; }
    ICommand ModifierCommand { get; }
    ICommand SupprimerCommand { get; }
}
