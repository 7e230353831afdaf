using System.Linq;
using MyBuilder.Engine.MyEnum;

internal sealed partial class SwapDimensionsUndoAction
{
    /// <summary>
    /// The column fields become row fields and the row fields column fields, in their order; the swap is its
    /// own inverse, so undo runs it again.
    /// </summary>
    private void GestionPosition(bool isDo)
    {
        var colonnes = listeChampsColonnes.ToList();
        var lignes = listeChampsLignes.ToList();
        listeChampsColonnes.Clear();
        listeChampsLignes.Clear();
        foreach (var champ in lignes)
        {
            champ.Fonction = EnumFonction.Colonne;
            listeChampsColonnes.Add(champ);
        }
        foreach (var champ in colonnes)
        {
            champ.Fonction = EnumFonction.Ligne;
            listeChampsLignes.Add(champ);
        }
        reportVM.NotifyFonctionChanged(EnumFonction.Colonne);
        reportVM.NotifyFonctionChanged(EnumFonction.Ligne);
    }

    /// <summary>
    /// The cross table's totals and sparklines are read again for the swapped dimensions.
    /// </summary>
    private void RechercheProprieteCroisee()
    {
        reportVM.MettreAJourZonesHaveTotalVisible();
        reportVM.TableauCroiseVM?.NotifySparklineChanged();
        reportVM.RegleVM.Verifier();
    }
}
