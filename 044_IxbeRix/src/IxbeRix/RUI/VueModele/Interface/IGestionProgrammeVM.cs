/*
 * Contract for a view model that lists programmations, tracks the selected one, and exposes rename
 * and delete commands with a deletion-allowed flag.
 */
using MyKernel.RUI.VueModele.Interface;
using System.Windows.Input;

namespace IxbeRix.RUI.VueModele.Interface
{
    public interface IGestionProgrammeVM
    {
        IObservableCollection Programmations { get; }

        IProgrammationVM SelectedProgrammation { get; set; }

        bool CanSupprimerElement { get; }

        ICommand RenommerCommand { get; }

        ICommand SupprimerCommand { get; }
    }
}
