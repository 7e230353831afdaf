#nullable enable
using System.Collections.ObjectModel;
using System.Windows.Data;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Interface;

internal sealed partial class PodiumFormatViewModel
{
    /// <summary>
    /// The edited format over the format it overrides: each value shown is the format's own, else
    /// the parent's. The name labels the change action.
    /// </summary>
    internal PodiumFormatViewModel(Format format, IReadOnlyFormat formatParent, string nomFormat)
    {
        this.format = format;
        this.formatPodium = formatParent;
        this.nomFormat = nomFormat;
        Tailles = new ObservableCollection<int> { 6, 8, 10, 12, 14, 16, 18, 24, 36, 48, 72 };
        var backSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
        backSelecteur.SelectionChanged += (s, e) => { if (e.Element is NommableCouleurVM couleur) BackColor = couleur.Valeur; };
        BackColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(backSelecteur));
        var foreSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
        foreSelecteur.SelectionChanged += (s, e) => { if (e.Element is NommableCouleurVM couleur) ForeColor = couleur.Valeur; };
        ForeColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(foreSelecteur));
        Lire(format, formatParent);
    }

    internal Format GetFormat() => format;

    internal IReadOnlyFormat GetFormatParent() => formatPodium;

    private void Lire(IReadOnlyFormat? propre, IReadOnlyFormat? parent)
    {
        System.Drawing.Color? back = propre?.BackColor ?? parent?.BackColor, fore = propre?.ForeColor ?? parent?.ForeColor;
        BackColor = back?.ToMediaColor() ?? System.Windows.Media.Colors.White;
        ForeColor = fore?.ToMediaColor() ?? System.Windows.Media.Colors.Black;
        IsItalic = propre?.IsItalic ?? parent?.IsItalic ?? false;
        IsSouligne = propre?.IsSouligne ?? parent?.IsSouligne ?? false;
        IsGras = propre?.IsGras ?? parent?.IsGras ?? false;
        Size = propre?.Size ?? parent?.Size ?? 0;
    }

    /// <summary>The values go back to those of the format overridden.</summary>
    private void Reinitialiser() => Lire(null, formatPodium);

    private bool PeutReinitialiser() => formatPodium != null;
}
