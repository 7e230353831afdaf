using MyData.RUI.VueModele;

internal sealed partial class ModelesEditUndoRedo
{
    /// <summary>The edited models are saved with the change and show their state again.</summary>
    private void NotifierModifications()
    {
        foreach (ItemModeleDataVM modele in this._modeles)
        {
            modele.IsModified = true;
            modele.MettreAJourIconeModele();
        }
    }
}
