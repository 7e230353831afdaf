using System;
using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;

internal sealed partial class FiltreChampsVM
{
    /// <summary>A field can be filtered on while it is visible and not obsolete.</summary>
    private static bool IsChampDisponible(Champ champ) => champ.IsVisible && !champ.Obsolescence.IsObsolete;

    /// <summary>One group per table of the model, holding the table's available fields.</summary>
    internal void FillChampsTables(ObservableCollection<SelectedChampBaseVM> champsTables, ISelecteur selecteur)
    {
        foreach (Table table in GetModeleSource().Tables)
        {
            SelectedChampGroupeVM groupe = new(new ChampGroupe(table.Alias, table.Alias, null, null), selecteur, null, null, IsChampDisponible);
            foreach (SelectedChampBaseVM champ in table.Champs.ConvertirToSelectedChampBaseVMCollection(selecteur, groupe, IsChampDisponible))
                groupe.Liste.Add(champ);
            champsTables.Add(groupe);
        }
    }

    /// <summary>The formula's rules are checked again as it is edited.</summary>
    private void FiltreChampsVM_OnFormuleChanged(object sender, EventArgs e)
    {
        _FormuleValideRegle?.Verifier();
        _RegleFormuleChampSource?.Verifier();
    }
}
