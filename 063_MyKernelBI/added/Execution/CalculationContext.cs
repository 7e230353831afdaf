using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;

/// <summary>
/// Présente un paramètre de web service comme une formule à calculer ; mode de calcul, type et agrégation
/// sont fixes, comme pour <see cref="ExtraParameterFormula"/>.
/// </summary>
internal sealed class CalculationContext : IFormuleExecutionBI<ParametreWebService>
{
    private readonly ParametreWebService formuleBI;

    private readonly string name;

    private readonly string identifiant;

    private readonly FormuleBase formuleTelbeZa;

    public CalculationContext(ParametreWebService parametre)
    {
        formuleBI = parametre;
        name = parametre.Libelle;
        identifiant = parametre.Identifiant;
        formuleTelbeZa = parametre.FormuleTelbeZa;
    }

    public ParametreWebService FormuleBI => formuleBI;

    public string Name => name;

    public string Identifiant => identifiant;

    public FormuleBase FormuleTelbeZa => formuleTelbeZa;

    public EnumCalcul Calcul => EnumCalcul.Interne;

    public EnumChamp Type => EnumChamp.Texte;

    public EnumAgregation Agregation => EnumAgregation.Aucune;

    /// <summary>
    /// L'agrégation reste Aucune.
    /// </summary>
    public void SetAgregation(EnumAgregation agregation)
    {
    }

    /// <summary>
    /// Le calcul est déjà interne.
    /// </summary>
    public void SetCalculInterne()
    {
    }
}
