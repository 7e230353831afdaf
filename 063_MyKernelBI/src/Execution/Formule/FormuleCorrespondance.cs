/*
 * Maps a value through a TableCorrespondance and returns text. GetValeurTexte first turns the
 * value formula's result into a text key; GetStringValue then looks that key up in the table's
 * Valeurs and picks a column chosen by an optional 1-based column formula. When the key is absent,
 * it falls back to an optional default formula or to the table's default row. The result type is
 * always text, and every typed parser other than GetStringValue reports the rs_CasNonPrevu
 * failure.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using System;
using System.Linq;

namespace MyKernel.BI.Execution.Formule;
public sealed partial class FormuleCorrespondance : FormuleBase
{
    private readonly FormuleBase formuleValeur;
    /// <summary>
    /// Optional; its integer value selects a 1-based column, and when null the first column is
    /// used.
    /// </summary>
    private readonly FormuleBase formuleColonne;
    /// <summary>
    /// Optional; when null, missing keys fall back to TableCorrespondance.ValeursParDefaut.
    /// </summary>
    private readonly FormuleBase formuleDefaut;
    private TableCorrespondance tableCorrespondance;

    internal FormuleCorrespondance(
      FormuleBase element,
      TableCorrespondance tableCorrespondance,
      FormuleBase champParam2,
      FormuleBase champParam3)
        : base(EnumFormule.Correspondance)
    {
        formuleValeur = element;
        TableCorrespondance = tableCorrespondance;
        formuleColonne = champParam2;
        formuleDefaut = champParam3;
        // The formula kind records which optional parameters were given: both give
        // Correspondance3Param and only the column gives Correspondance2Param; a default without a
        // column keeps plain Correspondance.
        if (champParam2 != null && champParam3 != null)
            Formule = EnumFormule.Correspondance3Param;
        else if (champParam2 != null)
            Formule = EnumFormule.Correspondance2Param;
    }

    internal FormuleBase GetFormuleValeur()
    {
        return formuleValeur;
    }

    public TableCorrespondance TableCorrespondance
    {
        get
        {
            return tableCorrespondance;
        }
        set
        {
            tableCorrespondance = value;
        }
    }

    internal bool IsSimpleCorrespondance()
    {
        // Simple means a text or numeric key, an integer column or none, and a text default or
        // none; a Booleen or date key, for example, makes it false.
        if (GetFormuleValeur().GetChampType().IsIn([EnumChamp.Texte, EnumChamp.Decimal, EnumChamp.Entier]))
        {
            if (formuleColonne == null || formuleColonne.GetChampType() == EnumChamp.Entier)
                return formuleDefaut == null || formuleDefaut.GetChampType() == EnumChamp.Texte;
        }
        return false;
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<bool?>(MyTranslation.FW.Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver formuleVisiteurDataContext)
    {
        int index;
        var texte = GetValeurTexte(formuleVisiteurDataContext);
        if (!((RetourAvecErreurBase)texte).IsOperationReussie)
            return texte;
        // A missing table or a null key yields an empty string rather than a failure.
        if (TableCorrespondance == null || ((RetourAvecErreurBase<string>)texte).Retour == null)
            return RetourAvecErreurHelper.Create<string>(string.Empty);
        var retourAvecErreur = ((RetourAvecErreurBase<string>)texte).Retour;
        index = 0;
        RetourAvecErreur<string> retourAvecErreur2;
        if (formuleColonne != null)
        {
            var entier = formuleColonne.ParseInteger(formuleVisiteurDataContext);
            if (!((RetourAvecErreurBase)entier).IsOperationReussie)
                return new RetourAvecErreur<string>((IRetourAvecErreur)entier);
            var nullable1 = ((RetourAvecErreurBase<int?>)entier).Retour;
            // A null column value leaves the index at 0, the first column. Example: a column value
            // of 3 gives index 2, which must be below ValeursParDefaut.Count, so the table needs
            // at least three columns; 0 gives -1 and a failure naming column 0.
            if (nullable1.HasValue)
            {
                nullable1 = ((RetourAvecErreurBase<int?>)entier).Retour;
                index = nullable1.Value - 1;
            }
            // The default row's length serves as the column count; the failure message shows the
            // 1-based column that was asked for.
            if (index < 0 || index >= TableCorrespondance.ValeursParDefaut.Count)
                return new RetourAvecErreur<string>(string.Format(MyTranslation.FW.Traduction.rs_LaTableCorrespondanceXPasColonneY, TableCorrespondance.Nom, index + 1), string.Empty);
        }
        // Example: if Valeurs maps key A to x and y, key A with column 2 gives y.
        if (TableCorrespondance.Valeurs.TryGetValue(retourAvecErreur, out var strArray))
            return (RetourAvecErreur<string>)strArray[index];
        string str;
        // For a missing key, a default formula wins and its failure is passed on; otherwise the
        // default row supplies the column, or null when the index is past its end.
        if (formuleDefaut != null)
        {
            retourAvecErreur2 = formuleDefaut.GetStringValue(formuleVisiteurDataContext);
            if (!((RetourAvecErreurBase)retourAvecErreur2).IsOperationReussie)
                return retourAvecErreur2;
            str = ((RetourAvecErreurBase<string>)retourAvecErreur2).Retour;
        }
        else
            str = index < TableCorrespondance.ValeursParDefaut.Count ? TableCorrespondance.ValeursParDefaut[index] : null;
        return (RetourAvecErreur<string>)str;
    }

    /// <summary>
    /// Turns the value formula's result into the text used as key; in every branch a failed result
    /// is passed on as a failure and a null result becomes an empty string.
    /// </summary>
    private RetourAvecErreur<string> GetValeurTexte(IChampResolver formuleVisiteurDataContext)
    {
        switch (GetFormuleValeur().GetChampType())
        {
            case EnumChamp.Texte:
                return GetFormuleValeur().GetStringValue(formuleVisiteurDataContext);
            case EnumChamp.Booleen:
                var booleen = GetFormuleValeur().ParseBoolean(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)booleen).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)booleen);
                if (!((RetourAvecErreurBase<bool?>)booleen).Retour.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                // Booleans become the literal words Vrai and Faux, so table keys must use those
                // words to match.
                return RetourAvecErreurHelper.Create((bool)((RetourAvecErreurBase<bool?>)booleen).Retour ? "Vrai" : "Faux");
            case EnumChamp.Decimal:
                var retourAvecErreur1 = GetFormuleValeur().ParseDecimal(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)retourAvecErreur1).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)retourAvecErreur1);
                if (!((RetourAvecErreurBase<decimal?>)retourAvecErreur1).Retour.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                // decimal.ToString() follows the current culture, so the decimal separator in the
                // key depends on it.
                return RetourAvecErreurHelper.Create(((RetourAvecErreurBase<decimal?>)retourAvecErreur1).Retour.ToString());
            case EnumChamp.Entier:
                var entier = GetFormuleValeur().ParseInteger(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)entier).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)entier);
                if (!((RetourAvecErreurBase<int?>)entier).Retour.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                return RetourAvecErreurHelper.Create(((RetourAvecErreurBase<int?>)entier).Retour.ToString());
            case EnumChamp.DateHeure:
                var retourAvecErreur2 = GetFormuleValeur().ParseDateTime(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)retourAvecErreur2).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)retourAvecErreur2);
                var nullable1 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur2).Retour;
                if (!nullable1.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                nullable1 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur2).Retour;
                var dateTime1 = nullable1.Value;
                // Day and month carry no leading zero and hours use 24-hour time; the slash and
                // colon in a custom format are replaced by the current culture's date and time
                // separators.
                return RetourAvecErreurHelper.Create(dateTime1.ToString("d/M/yyyy HH:mm:ss"));
            case EnumChamp.Date:
                var retourAvecErreur3 = GetFormuleValeur().ParseDateTime(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)retourAvecErreur3).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)retourAvecErreur3);
                var nullable2 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur3).Retour;
                if (!nullable2.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                nullable2 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur3).Retour;
                var dateTime2 = nullable2.Value;
                // Only the date part is kept, and it is formatted without a time.
                dateTime2 = dateTime2.Date;
                return RetourAvecErreurHelper.Create(dateTime2.ToString("d/M/yyyy"));
            case EnumChamp.Heure:
                var retourAvecErreur4 = GetFormuleValeur().ParseDateTime(formuleVisiteurDataContext);
                if (!((RetourAvecErreurBase)retourAvecErreur4).IsOperationReussie)
                    return new RetourAvecErreur<string>((IRetourAvecErreur)retourAvecErreur4);
                var nullable3 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur4).Retour;
                if (!nullable3.HasValue)
                    return RetourAvecErreurHelper.Create<string>(string.Empty);
                nullable3 = ((RetourAvecErreurBase<DateTime?>)retourAvecErreur4).Retour;
                var dateTime3 = nullable3.Value;
                return RetourAvecErreurHelper.Create(dateTime3.ToString("d/M/yyyy HH:mm:ss"));
        }
        // Any other field type throws InterneException instead of returning a failure.
        throw new InterneException(MyTranslation.FW.Traduction.rs_JeNeCrainsPasCasInattenduJeNeSurviraiPas);
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<int?>(MyTranslation.FW.Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<decimal?>(MyTranslation.FW.Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<DateTime?>(MyTranslation.FW.Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver formuleVisiteurDataContext)
    {
        return new RetourAvecErreur<TimeSpan?>(MyTranslation.FW.Traduction.rs_CasNonPrevu, (string)null);
    }

    /// <summary>
    /// Always text whatever the value type, which matches GetStringValue being the only parser that
    /// succeeds.
    /// </summary>
    internal override EnumChamp GetChampType()
    {
        return EnumChamp.Texte;
    }
}
