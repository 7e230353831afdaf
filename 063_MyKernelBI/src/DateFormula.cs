/*
 * Wraps a fixed date as a formula node of type Date. Only ParseDateTime succeeds, returning the
 * stored date without its time part. The boolean, string, integer, decimal and time-span
 * conversions all return a result carrying the rs_CasNonPrevu message instead. The resolver
 * argument is ignored by every method because the value never depends on other fields.
 */
using System;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;

/// <summary>
/// Formule représentant une date fixe.
/// </summary>
internal sealed partial class DateFormula : FormuleBase
{
    private readonly DateTime _Date;

    internal DateFormula(EnumFormule parFormule, DateTime parDate) : base(parFormule)
    {
        _Date = parDate;
    }

    /// <summary>
    /// new DateTime throws ArgumentOutOfRangeException for an impossible day, for example 2023, 2,
    /// 30, before the other constructor is reached.
    /// </summary>
    internal DateFormula(EnumFormule parFormule, int parAnnee, int parMois, int parJour) : this(parFormule, new DateTime(parAnnee, parMois, parJour))
    {
    }

    internal override EnumChamp GetChampType()
    {
        return EnumChamp.Date;
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver parResolver)
    {
        return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver parResolver)
    {
        return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver parResolver)
    {
        return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver parResolver)
    {
        return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver parResolver)
    {
        // The .Date call sets the time to midnight, so a date stored with 14:30 is returned as
        // 00:00 of the same day.
        return RetourAvecErreurHelper.Create<DateTime?>(_Date.Date);
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver parResolver)
    {
        return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);
    }
}
