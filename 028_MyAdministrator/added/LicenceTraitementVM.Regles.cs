using App.Views;

internal sealed partial class LicenceTraitementVM
{
    private string GetValeurRegleVide() => CleTraitement;

    private bool Condition() => true;

    private string GetCleTraitement() => CleTraitement;

    /// <summary>
    /// The registration key to send for a processing key, shown with its copy button.
    /// </summary>
    private void ObtenirCleTraitementExecute()
    {
        new CopyKeyWindow(parametreTexte).ShowDialog();
    }
}
