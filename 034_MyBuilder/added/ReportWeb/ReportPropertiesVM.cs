internal sealed partial class ReportPropertiesVM
{
    /// <summary>
    /// The tabs follow their settings: switching the chart or the gauge on or off shows or hides its tab.
    /// </summary>
    private void InitialiseSousVM()
    {
        if (ProprieteGraphique != null)
            ProprieteGraphique.PropertyChanged += (_, _) => OnPropertyChanged(nameof(IsOngletGrapheVisible));
        if (ProprieteJauge != null)
            ProprieteJauge.PropertyChanged += (_, _) => OnPropertyChanged(nameof(IsOngletJaugeVisible));
    }
}
