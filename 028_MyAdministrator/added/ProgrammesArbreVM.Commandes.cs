using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.RUI.Vue;
using MyCore.FW.Helper;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyMessenger.BI.BI.Classe;

internal sealed partial class ProgrammesArbreVM
{
    /// <summary>
    /// Adds a tree row for each diffusion; a group's row holds its children's rows and is itself no choice.
    /// </summary>
    private void ExtraireDiffusions(IEnumerable<DiffusionBase> diffusions, ObservableCollection<NommableValeurArbreProgrammeVM> cible)
    {
        foreach (var diffusion in diffusions)
        {
            var vm = new NommableValeurArbreProgrammeVM(diffusion, iProgrammable => iProgrammable.Nom, SelecteurProgramme, diffusion is DiffusionGroupe);
            if (diffusion is DiffusionGroupe groupe)
            {
                var enfants = new ObservableCollection<NommableValeurArbreProgrammeVM>();
                ExtraireDiffusions(groupe.Liste, enfants);
                foreach (var enfant in enfants)
                {
                    vm.Liste.Add(enfant);
                }
            }
            cible.Add(vm);
        }
    }

    /// <summary>
    /// The diffusions of the tree that can be chosen, groups left aside.
    /// </summary>
    private static IEnumerable<NommableValeurArbreProgrammeVM> ExtraireDiffusions(IEnumerable<NommableValeurArbreProgrammeVM> diffusions)
        => AplatirProgrammables(diffusions).OfType<NommableValeurArbreProgrammeVM>();

    /// <summary>
    /// Adds to the filtered list the chosen-able diffusions under this row that match the search.
    /// </summary>
    private void ExtraireDiffusions(NommableValeurArbreProgrammeVM diffusion, ObservableCollection<NommableValeurArbreProgrammeVM> cible)
    {
        cible.AddRange(ExtraireDiffusions(new[] { diffusion }).Where(Contains));
    }

    private bool Contains(NommableValeurArbreProgrammeVM item) => string.IsNullOrEmpty(FiltreRecherche) || item.IsMatchRecherche(FiltreRecherche);

    private void ToutSelection()
    {
        foreach (var item in ETLs.Concat(ExtraireDiffusions(Diffusions)))
        {
            item.IsCheked = true;
        }
    }

    private void Annuler() => WindowManager.CloseWindow(this, false);

    private bool CanAjouter() => SelecteurProgramme.SelectedItems.Any();

    private void Ajouter() => WindowManager.CloseWindow(this, true);

    /// <summary>
    /// Closes the choice as an add and asks the programmation to open the command-line editor next.
    /// </summary>
    private void AjouterLigneDeCommande()
    {
        IsDemandeLigneCommande = true;
        WindowManager.CloseWindow(this, true);
    }
}
