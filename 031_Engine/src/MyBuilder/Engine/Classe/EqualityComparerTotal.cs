/*
 * Compares read-only totals by their general aggregation, their based-on-source flag and their
 * grouping target, through one shared instance created by the static constructor.
 */
using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyCore.FW.Helper;

namespace MyBuilder.Engine.Classe;

public sealed class EqualityComparerTotal : IEqualityComparer<IReadOnlyTotal>
{
    private static readonly EqualityComparerTotal instance;

    /// <summary>
    /// The private constructor stops other code from making instances, so callers use Instance.
    /// </summary>
    private EqualityComparerTotal()
    {
    }

    static EqualityComparerTotal()
    {
        instance = new EqualityComparerTotal();
    }

    public static EqualityComparerTotal Instance
    {
        get
        {
            return instance;
        }
    }

    public bool Equals(IReadOnlyTotal? x, IReadOnlyTotal? y)
    {
        if (x.AgregationGenerale != y.AgregationGenerale)
        {
            return false;
        }

        if (x.IsBaseSurSource != y.IsBaseSurSource)
        {
            return false;
        }

        // The casts to object make this a reference comparison: two distinct grouping objects
        // never match, even with equal contents.
        if ((object)x.RegroupementSur != (object)y.RegroupementSur)
        {
            return false;
        }

        return true;
    }

    public int GetHashCode(IReadOnlyTotal obj)
    {
        // Hashes the same three values that Equals compares.
        return HashCodeHelper.GetHashCode((object)obj.AgregationGenerale, (object)obj.IsBaseSurSource, (object)obj.RegroupementSur);
    }
}
