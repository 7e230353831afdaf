/*
 * Wraps an int constant as a formula. Only the integer and decimal readings succeed; the text,
 * boolean, date and time readings return the rs_CasNonPrevu failure, and no reading uses the
 * resolver.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.Execution.Formule;
public sealed partial class FormuleEntier : FormuleBase
{
    /// <summary>
    /// Written only through SetValeur from the constructor, so it does not change after
    /// construction.
    /// </summary>
    private int valeur;

    internal FormuleEntier(int element)
        : base(EnumFormule.Entier)
    {
        SetValeur(element);
    }

    public int Element
    {
        get
        {
            return valeur;
        }
    }

    private void SetValeur(int element)
    {
        valeur = element;
    }

    internal override EnumChamp GetChampType()
    {
        return EnumChamp.Entier;
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver formuleVisiteurDataContext)
    {
        // Text is refused here, unlike in FormuleDecimal.
        return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver formuleVisiteurDataContext)
    {
        return RetourAvecErreurHelper.Create<int?>(Element);
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver formuleVisiteurDataContext)
    {
        // The int widens to decimal exactly, so 42 gives 42.
        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToInt32(Element));
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);
    }
}
