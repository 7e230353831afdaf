using MyKernel.RUI.VueModele;

/// <summary>
/// The formula's parameters are offered inside the parentheses of a formula that the text names, from the start of
/// the argument under the cursor (after the parenthesis or the last separator, spaces skipped) to the cursor.
/// </summary>
internal sealed partial class FormuleCompletionProvider
{
    public override bool IsCasDeCompletion(string formule, int positionCurseur)
    {
        _ProviderParametreFormuleVM = new ProviderParametreFormuleVM(formule: formule, langue: _GenerateurWPF.Langue, index: positionCurseur);
        if (!_ProviderParametreFormuleVM.Formule.HasValue)
            return false;
        int debut = positionCurseur > 0 ? formule.LastIndexOfAny(new[] { '(', ';', ',' }, positionCurseur - 1) : -1;
        if (debut == -1)
            return false;
        do
        {
            debut++;
        }
        while (debut < positionCurseur && formule[debut] == ' ');
        DebutChaine = debut;
        FinChaine = positionCurseur;
        return true;
    }
}
