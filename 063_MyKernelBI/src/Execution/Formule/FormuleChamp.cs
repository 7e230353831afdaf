/*
 * Reads one field's value through an IChampResolver and converts it to the typed result the
 * formula engine asks for. Each read first builds a ChampCalculateur from the field and an
 * aggregation; an aggregation passed at construction overrides the field's own one. The Parse
 * methods read the row value through GetValueFor, and the Evaluer...Brut methods read the
 * aggregated value through GetValueForAggregate. Both families turn a value equal to the resource
 * string under the shared key into a null result before unboxing. The construction flag decides
 * whether SQL compatibility is checked against the field or simply assumed.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.Execution.Formule;
public sealed partial class FormuleChamp : FormuleBase
{
    /// <summary>
    /// Kept in step with identifiant by the Champ setter, so assign through the property rather
    /// than this field.
    /// </summary>
    private Champ champ;
    /// <summary>
    /// Null means the field's own aggregation applies; GetChampCalculateur and GetChampType both
    /// apply the same fallback, so they agree on the aggregation.
    /// </summary>
    private readonly EnumAgregation? agregation;
    private string identifiant;
    /// <summary>
    /// Set from isAffichage; when false, IsCompatibleSQL returns true without asking the field.
    /// </summary>
    private readonly bool verifierChampSql;

    internal FormuleChamp(Champ champ, bool isAffichage = true)
        : this(champ, isAffichage, null)
    {
    }
    
    internal FormuleChamp(Champ champ, bool isAffichage, EnumAgregation? agregationAlternative)
        : base(EnumFormule.FormuleChamp)
    {
        // Clears the identifier first; the Champ setter on the next line then sets it to the
        // field's identifier, or leaves it null for a null field.
        SetIdentifiant(null);
        Champ = champ;
        agregation = agregationAlternative;
        verifierChampSql = isAffichage;
    }

    private ChampCalculateur GetChampCalculateur(IChampResolver formuleVisiteurDataContext)
    {
        // Example: built with an alternative aggregation, the formula asks the resolver for that
        // aggregation even if the field declares another; built with null, it uses
        // Champ.Agregation.
        return formuleVisiteurDataContext.GetChampCalculateur(Champ, agregation ?? Champ.Agregation);
    }

    public Champ Champ
    {
        get
        {
            return champ;
        }
        set
        {
            champ = value;
            SetIdentifiant(champ?.Identifiant);
        }
    }

    public string Identifiant
    {
        get
        {
            return identifiant;
        }
    }
    
    private void SetIdentifiant(string identifiant)
    {
        this.identifiant = identifiant;
    }

    internal bool ShouldCheckChampSql()
    {
        return verifierChampSql;
    }

    internal override EnumChamp GetChampType()
    {
        return Champ.StaticTypeAvecAgregation(agregation ?? Champ.Agregation, Champ.GetTypeRetourCalculateur());
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver formuleVisiteurDataContext)
    {
        var champCalculateur = GetChampCalculateur(formuleVisiteurDataContext);
        var val = formuleVisiteurDataContext.GetValueFor(champCalculateur);
        // A value equal to the resource string under this key becomes a null result; any other
        // value must be a boxed bool or null, or the unboxing cast throws InvalidCastException.
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<bool?>(null);
        return (RetourAvecErreur<bool?>)(bool?)val;
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver formuleVisiteurDataContext)
    {
        // Text applies no resource-string test: the value is converted as is, and a null value
        // becomes an empty string through Convert.ToString.
        return (RetourAvecErreur<string>)Convert.ToString(formuleVisiteurDataContext.GetValueFor(GetChampCalculateur(formuleVisiteurDataContext)));
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver formuleVisiteurDataContext)
    {
        var val = formuleVisiteurDataContext.GetValueFor(GetChampCalculateur(formuleVisiteurDataContext));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<int?>(null);
        if (val == null)
            return RetourAvecErreurHelper.Create<int?>(null);
        // A decimal is truncated toward zero, so 3.9 gives 3 and -3.9 gives -3; outside the int
        // range the conversion throws OverflowException. Any other value must be a boxed int.
        if (val is decimal)
        {
            decimal num = (decimal)val;
            return (RetourAvecErreur<int?>)(int?)num;
        }
        return (RetourAvecErreur<int?>)(int?)val;
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver formuleVisiteurDataContext)
    {
        var val = formuleVisiteurDataContext.GetValueFor(GetChampCalculateur(formuleVisiteurDataContext));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<decimal?>(null);
        if (val == null)
            return RetourAvecErreurHelper.Create<decimal?>(null);
        // A boxed int must be converted explicitly because unboxing it straight to decimal? would
        // throw; 7 becomes decimal 7 without loss.
        if (val is int)
        {
            int num = (int)val;
            return (RetourAvecErreur<decimal?>)(decimal?)num;
        }
        return (RetourAvecErreur<decimal?>)(decimal?)val;
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver formuleVisiteurDataContext)
    {
        var val = formuleVisiteurDataContext.GetValueFor(GetChampCalculateur(formuleVisiteurDataContext));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<DateTime?>(null);
        return (RetourAvecErreur<DateTime?>)(DateTime?)val;
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver formuleVisiteurDataContext)
    {
        var val = formuleVisiteurDataContext.GetValueFor(GetChampCalculateur(formuleVisiteurDataContext));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<TimeSpan?>(null);
        // The declared field type picks the unboxing: an Heure field holds a TimeSpan, any other
        // is read as a DateTime and only its time of day is kept, so a value at 14:30:00 gives
        // 14:30:00.
        if (EnumChamp.Heure == GetChampType())
            return (RetourAvecErreur<TimeSpan?>)(TimeSpan?)val;
        var nullable = (DateTime?)val;
        TimeSpan? nullable1;
        if (!nullable.HasValue)
            nullable1 = null;
        else
            nullable1 = nullable.GetValueOrDefault().TimeOfDay;
        return (RetourAvecErreur<TimeSpan?>)nullable1;
    }

    internal RetourAvecErreur<bool?> EvaluerBooleenBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        var val = formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<bool?>(null);
        return (RetourAvecErreur<bool?>)(bool?)val;
    }

    internal RetourAvecErreur<string> EvaluerTexteBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        return (RetourAvecErreur<string>)Convert.ToString(formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater)));
    }

    internal RetourAvecErreur<int?> EvaluerEntierBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        var val = formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<int?>(null);
        // For a decimal field the aggregate is unboxed as decimal and truncated to int, so 2.7
        // gives 2; a null aggregate gives a null result.
        if (GetChampType() == EnumChamp.Decimal)
            return (RetourAvecErreur<int?>)(int?)(decimal?)val;
        return (RetourAvecErreur<int?>)(int?)val;
    }

    internal RetourAvecErreur<decimal?> EvaluerDecimalBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        var val = formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<decimal?>(null);
        // Chosen by declared type: a decimal field unboxes directly, any other is unboxed as int
        // and widened, so 12 becomes 12 and null stays null.
        if (GetChampType() == EnumChamp.Decimal)
            return (RetourAvecErreur<decimal?>)(decimal?)val;
        var nullable = (int?)val;
        decimal? nullable1;
        if (!nullable.HasValue)
            nullable1 = null;
        else
            nullable1 = new decimal?(nullable.GetValueOrDefault());
        return (RetourAvecErreur<decimal?>)nullable1;
    }

    internal RetourAvecErreur<DateTime?> EvaluerDateHeureBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        var val = formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater));
        if (StringResources.GetString(-2049168533).Equals(val))
            return RetourAvecErreurHelper.Create<DateTime?>(null);
        return (RetourAvecErreur<DateTime?>)(DateTime?)val;
    }

    internal RetourAvecErreur<TimeSpan?> EvaluerHeureBrut(IChampResolver formuleVisiteurDataContextPourObtenirValeurDateFormater)
    {
        var val = formuleVisiteurDataContextPourObtenirValeurDateFormater.GetValueForAggregate(GetChampCalculateur(formuleVisiteurDataContextPourObtenirValeurDateFormater));
        if (StringResources.GetString(-2049168533).Equals(val))
            return new RetourAvecErreur<TimeSpan?>(new TimeSpan?(), true, null, null, false, null);
        // Same split as ParseTimeSpan, applied to the aggregated value.
        if (EnumChamp.Heure == GetChampType())
            return (RetourAvecErreur<TimeSpan?>)(TimeSpan?)val;
        var nullable = (DateTime?)val;
        TimeSpan? nullable1;
        if (!nullable.HasValue)
            nullable1 = null;
        else
            nullable1 = new TimeSpan?(nullable.GetValueOrDefault().TimeOfDay);
        return (RetourAvecErreur<TimeSpan?>)nullable1;
    }

    protected override bool IsUtiliseFormuleSQLAgregeHanSolo()
    {
        // Delegates to the field's own formula when it has one; a plain field reports false.
        if (Champ.FormuleTelbeZa != null)
            return Champ.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege();
        return false;
    }

    protected override bool IsCompatibleExcel()
    {
        // Excel needs a visible report field that does not belong to a sub-report; all three
        // conditions must hold.
        var flag = Champ.IsChampReport && Champ.IsVisible;
        if (flag)
            flag = !Champ.IsChampDeSousReport;
        return flag;
    }

    protected override bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionSQLPossible)
    {
        if (ShouldCheckChampSql())
            return Champ.IsCompatibleSQL(execution, isTraductionSQLPossible);
        return true;
    }
}
