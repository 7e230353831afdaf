/*
 * Adapts an extra parameter to the BI execution formula interface. The constructor reads the
 * parameter's label, identifier and formula once. The properties return those values along with
 * fixed settings: internal calculation, text field type and no aggregation.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;

internal sealed class ExtraParameterFormula : IFormuleExecutionBI<ParametreSupplementaireCData>
{
    private readonly ParametreSupplementaireCData formuleBI;

    private readonly string name;

    private readonly string identifiant;

    private readonly FormuleBase formuleTelbeZa;

    /// <summary>
    /// These values are read only once, so reassigning the parameter's properties later does not
    /// change Name, Identifiant or FormuleTelbeZa.
    /// </summary>
    public ExtraParameterFormula(ParametreSupplementaireCData parametre)
    {
        formuleBI = parametre;
        name = parametre.Libelle;
        identifiant = parametre.Identifiant;
        formuleTelbeZa = parametre.FormuleTelbeZa;
    }

    public ParametreSupplementaireCData FormuleBI => formuleBI;

    public string Name => name;

    public string Identifiant => identifiant;

    public FormuleBase FormuleTelbeZa => formuleTelbeZa;

    public EnumCalcul Calcul => EnumCalcul.Interne;

    public EnumChamp Type => EnumChamp.Texte;

    public EnumAgregation Agregation => EnumAgregation.Aucune;

    /// <summary>
    /// Ignores its argument, so Agregation stays Aucune.
    /// </summary>
    public void SetAgregation(EnumAgregation agregation)
    {
    }

    /// <summary>
    /// Has no effect, so Calcul stays Interne.
    /// </summary>
    public void SetCalculInterne()
    {
    }
}
