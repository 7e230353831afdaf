/*
 * Compares read-only lists of objects element by element, using each element's own Equals.
 * Matching hash codes come from HashCodeHelper over the items.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;

/// <summary>
/// L'égalité est basée sur l'égalité par défaut de chaque élément de la liste
/// </summary>
internal sealed class ReadOnlyObjectListComparer : EqualityComparer<IReadOnlyList<object>>
{
	public ReadOnlyObjectListComparer()
	{
	}

	public override bool Equals(IReadOnlyList<object> x, IReadOnlyList<object> y)
	{
		// This also covers two null lists, which compare equal.
		if (ReferenceEquals(x, y))
		{
			return true;
		}

		if (x.Count != y.Count)
		{
			return false;
		}

		for (var i = 0; i < x.Count; i++)
		{
			// A null element matches only a null element. For a non-null element, the element's
			// overridden Equals decides, so for example a boxed 1 and a boxed 1L do not match.
			if (x[i] == null)
			{
				if (y[i] != null)
				{
					return false;
				}
			}
			else if (!x[i].Equals(y[i]))
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode(IReadOnlyList<object> obj)
	{
		if (obj == null)
		{
			return 0;
		}

		// Null and empty lists both hash to 0. Two empty lists compare equal in Equals, so the two
		// methods stay consistent.
		if (obj.Count == 0)
		{
			return 0;
		}

		return HashCodeHelper.GetHashCode(obj.ToArray());
	}
}
