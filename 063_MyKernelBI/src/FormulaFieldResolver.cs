using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

internal sealed partial class FormulaFieldResolver : FormuleBase
{
    internal FormulaFieldResolver(EnumFormule formule) : base(formule)
    {
    }

    /// <summary>Retourne le type de donnée en fonction de la formule</summary>
    internal override EnumChamp GetChampType()
    {
        // NullString maps to text and NullDate to date; every other formula, including unknown
        // ones, is treated as decimal.
        if (Formule == EnumFormule.NullString)
        {
            return EnumChamp.Texte;
        }

        if (Formule == EnumFormule.NullDate)
        {
            return EnumChamp.Date;
        }

        return EnumChamp.Decimal;
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
    {
        // Each parse override returns success with a null value and ignores the resolver, so this
        // formula always yields an empty value of the requested type.
        return RetourAvecErreurHelper.Create<bool?>(null);
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
    {
        // A null string is returned, not an empty one, so callers must handle null.
        return RetourAvecErreurHelper.Create<string>(null);
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver)
    {
        return RetourAvecErreurHelper.Create<int?>(null);
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver)
    {
        return RetourAvecErreurHelper.Create<decimal?>(null);
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<System.DateTime?> ParseDateTime(IChampResolver resolver)
    {
        return RetourAvecErreurHelper.Create<System.DateTime?>(null);
    }

    /// <summary>Verification du type de donnée du result en fonction de la formule.</summary>
    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver)
    {
        return RetourAvecErreurHelper.Create<TimeSpan?>(null);
    }

    /// <summary>
    /// Construit une liste de formule à partir de la formule. (Elle se construit elle-meme à partir des elements défini dans l'enumeré.)
    /// </summary>
    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
    {
        // The enumeration is lazy: it starts in the -2 state, runs only once iterated, and keeps
        // this formula and the requested filter.
        return new ChildrenEnumerator(-2)
        {
            chw = this,
            chy = formule
        };
    }
}
