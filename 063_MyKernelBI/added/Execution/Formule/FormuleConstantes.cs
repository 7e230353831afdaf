using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;

/// <summary>
/// Constante booléenne (True / False).
/// </summary>
internal sealed partial class FormuleAncestry
{
    private readonly bool valeur;

    internal FormuleAncestry(bool valeur) : base(valeur ? EnumFormule.True : EnumFormule.False)
    {
        this.valeur = valeur;
    }

    internal override EnumChamp GetChampType() => EnumChamp.Booleen;

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver) => RetourAvecErreurHelper.Create<bool?>(valeur);

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver) => new RetourAvecErreur<string>(valeur.ToString());

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver) => new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver) => new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver) => new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver) => new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
    {
        if (Formule != typeFormule)
        {
            yield return this;
        }
    }
}

/// <summary>
/// Constante heure.
/// </summary>
internal sealed partial class FormuleAbsenceSequence
{
    private readonly TimeSpan valeur;

    internal FormuleAbsenceSequence(TimeSpan valeur) : base(EnumFormule.Time)
    {
        this.valeur = valeur;
    }

    internal override EnumChamp GetChampType() => EnumChamp.Heure;

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver) => new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver) => new RetourAvecErreur<string>(valeur.ToString());

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver) => new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver) => new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver) => new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver) => RetourAvecErreurHelper.Create<TimeSpan?>(valeur);
}

/// <summary>
/// Marqueur de l'enregistrement précédent (PreviousRecord) : sans valeur propre.
/// </summary>
internal sealed partial class FormuleSiblings
{
    internal FormuleSiblings() : base(EnumFormule.PreviousRecord)
    {
    }

    internal override EnumChamp GetChampType() => EnumChamp.Texte;

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver) => new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver) => new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver) => new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver) => new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver) => new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver) => new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);

    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
    {
        if (Formule != typeFormule)
        {
            yield return this;
        }
    }
}
