namespace MyData.RUI.VueModele;

public partial class ItemModeleDataVM
{
    /// <summary>The model counts as not loaded, so the project's loading reads it again; its icon shows it.</summary>
    internal void ReinitialiserChargement()
    {
        ObjetBinded.IsCharged = false;
        MettreAJourIconeModele();
    }
}
