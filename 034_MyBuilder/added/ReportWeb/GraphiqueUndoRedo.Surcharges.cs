using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

internal sealed partial class GraphiqueUndoRedo
{
    /// <summary>
    /// The chart's series overrides become those of the edited list, in its order: the override of the same series
    /// and point is updated, a new one is created, and those no longer listed are dropped.
    /// </summary>
    private static void Mettre_a_jour_les_surcharges(List<SurchargeSerie> surcharges, List<SurchargeSerieVM> nouvelles)
    {
        List<SurchargeSerie> anciennes = surcharges.ToList();
        surcharges.Clear();
        foreach (SurchargeSerieVM vm in nouvelles)
        {
            SurchargeSerie surcharge = anciennes.FirstOrDefault(s => s.Nom == vm.Nom && s.NomPoint == vm.NomPoint) ?? new SurchargeSerie();
            surcharge.Nom = vm.Nom;
            surcharge.NomPoint = vm.NomPoint;
            surcharge.IsCouleurAutomatique = vm.IsCouleurAutomatique;
            surcharge.Couleur = TrouverLaCouleur(vm.Couleur);
            surcharge.Type = vm.SelectedTypeGraphique?.Item ?? EnumTypeGraphique.Automatique;
            surcharge.IsAxeSecondaire = vm.GetAxeState();
            surcharges.Add(surcharge);
        }
    }

    /// <summary>The override's colour as the chart stores it.</summary>
    private static System.Drawing.Color? TrouverLaCouleur(System.Windows.Media.Color? couleur) => couleur?.ToDrawingColor();
}
