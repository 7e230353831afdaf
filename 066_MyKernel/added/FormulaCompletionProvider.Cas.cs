using MyKernel.BI.BI.MyEnum;

/// <summary>
/// When the correspondence tables are offered: inside the parentheses of a correspondence formula, from the opening
/// parenthesis (spaces skipped) to the cursor, as the zone completion does for zone formulas.
/// </summary>
internal sealed partial class FormulaCompletionProvider
{
    public override bool IsCasDeCompletion(string formule, int positionCurseur)
    {
        providerParametreFormule = new MyKernel.RUI.VueModele.ProviderParametreFormuleVM(formule: formule, langue: formuleModifierDC.Langue, index: positionCurseur);
        var formuleEnCours = providerParametreFormule.Formule;
        if (formuleEnCours != EnumFormule.Correspondance && formuleEnCours != EnumFormule.Correspondance2Param && formuleEnCours != EnumFormule.Correspondance3Param)
            return false;
        int debut = positionCurseur > 0 ? formule.LastIndexOf('(', positionCurseur - 1) : -1;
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

internal static class FormuleVMCompletion
{
    /// <summary>The text being completed already names this formula in full, so there is nothing left to propose.</summary>
    public static bool ContientSelecteurChamp(this MyKernel.RUI.VueModele.FormuleVM formule, string chaineAncree) => string.Equals(formule.Nom, chaineAncree, StringComparison.OrdinalIgnoreCase);
}
