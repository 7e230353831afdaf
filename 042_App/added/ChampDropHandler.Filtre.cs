using MyData.RUI.VueModele;

/// <summary>The filters' manager where a dropped field starts a new filter; a mapping table's new model hands its own.</summary>
internal sealed partial class ChampDropHandler
{
    private FiltreGestionDataDC GetFiltreGestion() => _FiltreGestion;

    private void SetFiltreGestion(FiltreGestionDataDC filtreGestion) => _FiltreGestion = filtreGestion;

    internal void SetModele(FiltreGestionDataDC filtreGestion) => SetFiltreGestion(filtreGestion);
}
