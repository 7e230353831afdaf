/*
 * Contract exposing RenommerCommand, a WPF ICommand, through a read-only property.
 */
using System.Windows.Input;
using MyException.FW.Classe;

namespace MyKernel.RUI.VueModele.Interface;

public interface ITableCorrespondanceDC
{
    ICommand RenommerCommand { get; }
}
