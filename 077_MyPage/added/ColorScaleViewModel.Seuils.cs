using Dialogs;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;

/// <summary>
/// The map colour scale's thresholds: read from the choropleth and marker fields, spread evenly when
/// automatic, shaded from the main colour when graded, and the selected threshold's bounds refreshed.
/// </summary>
internal sealed partial class ColorScaleViewModel
{
    private void InitialiserSeuilsCouleurs(ChampReportCenter champCoroplethe, ChampReportCenter champMarqueur)
    {
        if (champMarqueur != null)
        {
            ProprieteChampCarte marqueur = champMarqueur.ProprieteChampCarte;
            _isBulle = marqueur.RepresentationCarte == EnumRepresentationCarte.Bulle;
            _couleurMarqueur = new NuancierVM(Cloneur.Cloner(marqueur.CouleurMarqueur), new NuancierCarte(_themeDashboard, NuancierCarte.EnumTypeNuancierCarte.CouleurMarqueur));
        }
        if (champCoroplethe == null)
        {
            return;
        }
        ProprieteChampCarte carte = champCoroplethe.ProprieteChampCarte;
        _allNuancier = new NuancierCarte(_themeDashboard, NuancierCarte.EnumTypeNuancierCarte.CouleurSeuil);
        _couleurPrincipale = new NuancierVM(Cloneur.Cloner(carte.CouleurPrincipale), new NuancierCarte(_themeDashboard, NuancierCarte.EnumTypeNuancierCarte.CouleurPrincipale));
        _isDegraded = carte.IsCouleurDegraded;
        _isCouleurPourMax = carte.IsCouleurPourMax;
        _isSeuilAuto = carte.IsSeuilAuto;
        _isSeuilPourcent = carte.IsSeuilPourcent;
        _nombreCouleurs = carte.Couleurs.Count;
        for (int i = 0; i < carte.Couleurs.Count; i++)
        {
            // The last colour has no stored threshold: in percentage mode it closes the scale at 100 %.
            ColorThreshold seuil = new(this, _selecteurUnique)
            {
                Seuil = i < carte.Seuils.Count ? carte.Seuils[i] : _isSeuilPourcent ? 1 : null,
                IsSeuilAuto = _isSeuilAuto,
                IsSeuilPourcent = _isSeuilPourcent,
                IsDegraded = _isDegraded,
            };
            _seuilsCouleurs.Add(seuil);
            seuil.NuancierVM = new NuancierVM(Cloneur.Cloner(carte.Couleurs[i]), _allNuancier, seuil.IsSeuilModifiable ? _selecteurUnique : null);
            Regles.Add(seuil.RegleSeuil);
        }
    }

    /// <summary>
    /// Automatic thresholds split the scale into equal shares: with 5 colours, 0.2, 0.4, 0.6, 0.8 and 1.
    /// </summary>
    private void GenererLesSeuilsAutomatiques()
    {
        if (!_isSeuilAuto)
        {
            return;
        }
        for (int i = 0; i < _seuilsCouleurs.Count; i++)
        {
            _seuilsCouleurs[i].Seuil = (double)(i + 1) / _seuilsCouleurs.Count;
        }
        _seuilsCouleurs.ForEach(x => x.NotifyThresholdChanged());
    }

    /// <summary>
    /// Graded colours are the main colour in rising opacity (20 to 100 with 5 colours), the full colour on
    /// the maximum unless the colours are reversed.
    /// </summary>
    private void GenererLesSeuilsDegrades()
    {
        if (!_isDegraded || _couleurPrincipale == null)
        {
            return;
        }
        int nombre = _seuilsCouleurs.Count;
        for (int i = 0; i < nombre; i++)
        {
            int rang = _isCouleurPourMax ? i : nombre - 1 - i;
            ColorThreshold seuil = _seuilsCouleurs[i];
            seuil.NuancierVM = new NuancierVM(new CouleurNuancier(_couleurPrincipale.ObjetBinded.Identifiant, (int)Math.Round(100.0 * (rang + 1) / nombre)), _allNuancier!, seuil.NuancierVM?.Selecteur);
        }
    }

    private ColorThreshold? GetSeuilCouleurSelectionne() => _selecteurUnique.SelectedItem;

    private void RafraichirSeuilSelectionne()
    {
        OnPropertyChanged(_valeurSelectedSeuilPourcentNom);
        OnPropertyChanged(_minValeurSelectedSeuilPourcentNom);
        OnPropertyChanged(_maxValeurSelectedSeuilPourcentNom);
        OnPropertyChanged(_isSeuilModifiablesNom);
    }

    private void SelecteurUniqueSeuilCouleur_SelectionChanged(object? sender, SelectionEventArgs e) => RafraichirSeuilSelectionne();

    /// <summary>A threshold's value changed: the selected threshold's bounds follow.</summary>
    internal void ox() => RafraichirSeuilSelectionne();
}

/// <summary>The colour that a threshold taken off the scale is reset to: the first palette colour.</summary>
internal static class Nuancier
{
    internal static CouleurNuancier NuancierRefStandard => new(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Palette, 0);
}
