/*
 * Holds a formula's calculation kind, field type, aggregation, identifier and parsed FormuleBase.
 * Only the calculation kind and the aggregation can change after construction, through
 * SetAgregation and SetCalculInterne.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;

namespace MyKernel.BI.Execution.Classe;

public class FormuleExecution : IFormuleExecution
{
    private EnumCalcul _calcul;
    private readonly EnumChamp _type;
    private EnumAgregation _agregation;
    private readonly string _identifiant;
    private readonly FormuleBase _formuleTelbeZa;

    public FormuleExecution(EnumCalcul calcul, EnumChamp type, EnumAgregation agregation, string identifiant, FormuleBase formuleTelbeZa)
    {
        Calcul = calcul;
        _type = type;
        Agregation = agregation;
        _identifiant = identifiant;
        _formuleTelbeZa = formuleTelbeZa;
    }

    public EnumCalcul Calcul
    {
        get => _calcul;
        private set => _calcul = value;
    }

    public EnumChamp Type => _type;

    public EnumAgregation Agregation
    {
        get => _agregation;
        private set => _agregation = value;
    }

    public string Identifiant => _identifiant;

    public FormuleBase FormuleTelbeZa => _formuleTelbeZa;
    public void SetAgregation(EnumAgregation agreg)
    {
        Agregation = agreg;
    }

    public void SetCalculInterne()
    {
        // Sets the kind to Interne whatever it was before; no member here sets another kind
        // afterwards.
        Calcul = EnumCalcul.Interne;
    }
}
