/*
 * Wraps a decimal constant as a formula. It succeeds for text, integer and decimal results and
 * reports the rs_CasNonPrevu failure for boolean, date and time, without using the resolver.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.Execution.Formule;
public sealed partial class FormuleDecimal : FormuleBase
{
    private readonly decimal valeur;

    internal FormuleDecimal(decimal element)
        : base(EnumFormule.Decimal)
    {
        valeur = element;
    }

    public decimal Element
    {
        get
        {
            return valeur;
        }
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver formuleVisiteurDataContext)
    {
        // ToString uses the current culture, so 1.5 may print with a comma as the separator.
        return (RetourAvecErreur<string>)Element.ToString();
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver formuleVisiteurDataContext)
    {
        // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; beyond the int range
        // it throws OverflowException.
        return (RetourAvecErreur<int?>)(int?)Element;
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver formuleVisiteurDataContext)
    {
        return (RetourAvecErreur<decimal?>)(decimal?)Element;
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override EnumChamp GetChampType()
    {
        return EnumChamp.Decimal;
    }
}
