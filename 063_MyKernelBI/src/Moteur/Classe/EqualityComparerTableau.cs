/*
 * Compares object arrays, such as rows, only at the given field indexes and hashes just those
 * values. With indexes [0, 2], {1, x, null} and {1, y, null} are equal; an empty index list makes
 * every pair equal.
 */
using MyCore.FW.Helper;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur.Classe;

public sealed class EqualityComparerTableau : IEqualityComparer<object[]>
{
    readonly int[] _indexsChamp;

    public EqualityComparerTableau(int[] indexsChamp) 
    {
        _indexsChamp = indexsChamp;
    }

    public bool Equals(object[] x, object[] y)
    {
        foreach (int i in _indexsChamp)
        {
            // Two nulls at an index match; null against a value does not, and otherwise the first
            // array's element decides through Equals.
            if (x[i] == null)
            {
                if (y[i] != null)
                    return false;
            }
            else
            {
                if (y[i] == null)
                    return false;
                if (!x[i].Equals(y[i]))
                    return false;
            }
        }

        return true;
    }

    public int GetHashCode(object[] obj) => HashCodeHelper.GetHashCode(_indexsChamp.Select(i => obj[i]).ToArray()); 
}
