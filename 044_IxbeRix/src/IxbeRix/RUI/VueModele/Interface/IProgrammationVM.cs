/*
 * Contract for one programmation view model. It covers its name and in-place rename state,
 * execution status and last run date, frequencies, and progress (value, state, step and history).
 * It also exposes a launch command and visibility, public and read-only-except-frequency flags.
 */
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Windows.Input;

namespace IxbeRix.RUI.VueModele.Interface
{
    public interface IProgrammationVM : IItemExtensionVM
    {
        string Nom { get; set; }

        bool IsInEdition { get; set; }

        string NomEnCoursRenommage { get; set; }

        ICommand RenommerCommand { get; }

        string Status { get; }

        DateTime? DateDerniereExecution { get; }

        FrequencesVM Frequences { get; }

        int Progression { get; }

        EnumEtatProgression EtatProgression { get; }

        string EtapeProgression { get; }

        string HistoriqueProgression { get; }

        ICommand LancerExecutionCommand { get; }

        bool IsProgrammationEnCours { get; }

        bool IsVisible { get; set; }

        bool IsPublic { get; set; }

        bool IsReadOnlyExceptFrequence { get; }
    }
}
