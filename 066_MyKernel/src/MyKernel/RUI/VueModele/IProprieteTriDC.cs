/*
 * Sort view-model contract: an observable list of editable text values with a single-item
 * selector, read-only flags for each sort mode and for loading, and up and down commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele;

public interface IProprieteTriDC
{
    SelecteurUnique<ValeurTexteModifiableVM> SelecteurValeur { get; }

    ObservableCollection<ValeurTexteModifiableVM> Valeurs { get; }

    bool IsTriPersonnalised { get; }

    bool IsTriValeurs { get; }

    bool IsTriFixerBase { get; }

    bool IsTriIndicateur { get; }

    bool IsLoading { get; }

    ICommand MonterCommand { get; }
    ICommand DescendreCommand { get; }
}
