/*
 * Filter-management contract for a view: whether a filter is selected, a FiltreGroupeVM, commands
 * to create, edit, move, regroup, negate, clear or delete filters, a label for the and/or/not
 * button, and methods to deselect a filter or refresh the lists and check them.
 */
using System.Windows.Input;

namespace MyKernel.RUI.VueModele.Interface;

public interface IFiltreGestion
{
    bool IsFiltreSelected { get; }

    FiltreGroupeVM FiltreGroupe { get; }

    ICommand NouveauFiltreCommand { get; }
    ICommand ModifierFiltreCommand { get; }
    ICommand DoubleClickFiltreBaseCommand { get; }
    ICommand MonterFiltreCommand { get; }
    ICommand DescendreFiltreCommand { get; }
    ICommand IntegrerGroupePrecedentFiltreCommand { get; }
    ICommand IntegrerGroupeSuivantFiltreCommand { get; }

    string EtOuNonFiltreButtonLibelle { get; }

    ICommand NonEtOuFiltreCommand { get; }
    ICommand EffacerGroupeFiltreCommand { get; }
    ICommand CreerGroupeFiltreCommand { get; }
    ICommand SupprimerFiltreCommand { get; }
    ICommand SupprimerToutFiltreCommand { get; }

    void DeselectionnerFiltre();

    void UpdateListesFiltresEtVerifier();
}
