/*
 * Treats two records as equal when they have the same size and equal values at each position. The
 * hash is taken from the record's value array through HashCodeHelper.
 */
using System.Collections.Generic;
using MyCore.FW.Helper;
using MyKernel.BI.Execution.Classe;

internal sealed class RecordEqualityComparer : IEqualityComparer<Enregistrement>
{
    public bool Equals(Enregistrement x, Enregistrement y)
    {
        if (x.Taille != y.Taille)
        {
            return false;
        }

        for (int i = 0; i < x.Taille; i++)
        {
            object valeurX = x[i];
            object valeurY = y[i];

            // Two nulls at a position count as equal; a null against a value does not.
            if (valeurX != null || valeurY != null)
            {
                if (valeurY == null)
                {
                    return false;
                }

                if (valeurX == null)
                {
                    return false;
                }

                // Uses the Equals of x's value, so boxed values of different types differ; an int
                // 1 against a long 1 gives false.
                if (!valeurX.Equals(valeurY))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public int GetHashCode(Enregistrement enregistrement)
    {
        return HashCodeHelper.GetHashCode(enregistrement.GetTableau());
    }
}
