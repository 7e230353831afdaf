using MyKernel.RUI.Commun.Regle;

internal sealed partial class ConditionalRule
{
    /// <summary>
    /// The file name is the name followed by its extension; the rule takes the file name check's result
    /// and message.
    /// </summary>
    private void VerifierNomFichierValide(string extension, string nom)
    {
        var retour = NomFichierValide.VerifierNom(nom + extension, false);
        IsRespected = retour.IsOperationReussie;
        Description = retour.MessageErreur;
    }
}
