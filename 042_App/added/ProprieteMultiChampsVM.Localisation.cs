namespace MyData.RUI.VueModele;

public sealed partial class ProprieteMultiChampsVM
{
    /// <summary>The single selected field is a location whose reference system has a normalising formula.</summary>
    public bool IsSelectionChampLocalisationEtCanNormalize => CanToggleLocalisation();

    /// <summary>A country of reference is chosen for a single selected location field.</summary>
    public bool IsPaysReferenceLocalisationEnabled => IsChampTypeLocalisationUnique;

    /// <summary>The location field's values are checked by its normalising validation formula.</summary>
    public bool IsFormuleNormalize => IsQualiteChampLocalisationActive;

    /// <summary>The panel reads every property of the selected fields again.</summary>
    internal void InitialiserProprietes() => OnPropertyChanged(string.Empty);

    /// <summary>The formula is shown again, in the formula language now chosen.</summary>
    internal void ReinitialiserChampCalculable() => RefreshFormuleProperties();
}
