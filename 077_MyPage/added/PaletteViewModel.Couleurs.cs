using System.Collections.Specialized;
using System.Linq;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

#nullable disable
/// <summary>
/// The palette editor's list work: the working copy of the colours, their numbered labels, the
/// added and removed colours, the reset and the TelbeZa variations.
/// </summary>
internal sealed partial class PaletteViewModel
{
    private void InitialiserListeCouleur()
    {
        ListeCouleur.Clear();
        foreach (ItemPaletteVM item in paletteEditeur.ListeCouleur)
        {
            ListeCouleur.Add(new ItemPaletteVM(item.ObjetBinded, selecteur, GetLibelleCouleur) { Couleur = item.Couleur });
        }
    }

    /// <summary>Each label gives the colour's place in the list, so any change renumbers them all.</summary>
    private void OnListeCouleurCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (ItemPaletteVM item in ListeCouleur)
        {
            item.MettreAJourLibelleCouleur();
        }
        IsAjouterCouleurVisible = !IsPaletteTelbeZa;
    }

    private string GetLibelleCouleur(ItemPaletteVM item) => Traduction.rs_Couleur + " " + (ListeCouleur.IndexOf(item) + 1);

    private static string GetLibelleTendancePositive(ItemPaletteVM item) => Traduction.rs_Positive;

    private static string GetLibelleTendanceNeutre(ItemPaletteVM item) => Traduction.rs_Neutre;

    private static string GetLibelleTendanceNegative(ItemPaletteVM item) => Traduction.rs_Negative;

    private static string GetLibelleVariation(EnumVariationPalette variation) => variation.GetLibelle();

    private bool IsVariationInitiale(NommableValeurVM<EnumVariationPalette> variation) => variation.Valeur == paletteEditeur.Variation;

    /// <summary>A TelbeZa palette takes the colours of the chosen variation, slot by slot.</summary>
    private void AppliquerVariation(EnumVariationPalette variation)
    {
        CouleurTheme[] couleurs = PaletteTelbeZa.GetCouleursVariation(variation).ToArray();
        for (int i = 0; i < couleurs.Length && i < ListeCouleur.Count; i++)
        {
            ListeCouleur[i].Couleur = couleurs[i].Couleur;
        }
    }

    /// <summary>A new colour repeats the last one (white in an empty palette) in the next slot.</summary>
    private void AjouterCouleur()
    {
        System.Drawing.Color couleur = ListeCouleur.Count == 0 ? System.Drawing.Color.White : ListeCouleur[^1].Couleur;
        ListeCouleur.Add(new ItemPaletteVM(new CouleurTheme(EnumTypeCouleur.Palette, ListeCouleur.Count, couleur), selecteur, GetLibelleCouleur));
    }

    private void SupprimerCouleur(ItemPaletteVM item) => ListeCouleur.Remove(item);

    /// <summary>A palette keeps at least one colour, and the TelbeZa palette keeps all of its own.</summary>
    private bool CanSupprimerCouleur(ItemPaletteVM item) => item != null && !IsPaletteTelbeZa && ListeCouleur.Count > 1;

    /// <summary>Goes back to the colours the palette holds, dropping the edits of this window.</summary>
    private void ReinitialiserCouleurs()
    {
        ListeCouleur.Clear();
        foreach (CouleurTheme couleur in paletteEditeur.ObjetBinded.GetCouleurs())
        {
            ListeCouleur.Add(new ItemPaletteVM(couleur, selecteur, GetLibelleCouleur));
        }
    }
}
