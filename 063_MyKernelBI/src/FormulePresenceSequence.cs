/*
 * A formula whose only usable value is a random decimal. ParseDecimal draws from a Random seeded
 * from the clock when the instance is built. The other typed reads return an error carrying
 * rs_CasNonPrevu with a null or empty value. Its field type is Decimal, matching the one read it
 * supports, and it enumerates as a single leaf formula.
 */
using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;

internal sealed class FormulePresenceSequence : FormuleBase
{
    private readonly Random random;

    internal FormulePresenceSequence(EnumFormule typeFormule)
        : base(typeFormule)
    {
        // The seed is the current tick count cast to int, so two instances built within the same
        // tick produce the same sequence.
        random = new Random((int)DateTime.Now.Ticks);
    }

    internal override EnumChamp GetChampType()
    {
        return EnumChamp.Decimal;
    }

    internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
    {
        return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
    {
        return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
    }

    internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver)
    {
        return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver)
    {
        // NextDouble gives a value in [0, 1): 0.42 becomes 0.42m, which is returned as a
        // successful result. The resolver is not used.
        return (decimal?)(decimal)random.NextDouble();
    }

    internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver)
    {
        return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver)
    {
        return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);
    }

    /// <summary>
    /// The typeFormule filter is ignored, so the sequence always holds just this instance.
    /// </summary>
    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
    {
        return LinearTraverse();

        IEnumerable<FormuleBase> LinearTraverse()
        {
            yield return this;
        }
    }
}
