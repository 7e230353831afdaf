/*
 * Groups cells by the caller's predicate. All cells that fail it form one class. Cells that pass
 * are equal only if they have the same Sens and equal ValeursParentes, compared item by item with
 * ReadOnlyObjectListComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Interface;

/// <summary>
/// L'égalité est basée sur les valeurs parentes et le sens
/// </summary>
internal sealed class FilteredCelluleComparer : IEqualityComparer<IReadOnlyCelluleTableur>
{
	private readonly ReadOnlyObjectListComparer _comparerReadOnlyCollectionWithDefaultEquality = new ReadOnlyObjectListComparer();
	/// <summary>
	/// Caches each passing cell's hash the first time it is asked for. Changes later made to that
	/// cell's ValeursParentes or Sens are not reflected in the hash.
	/// </summary>
	private readonly Dictionary<IReadOnlyCelluleTableur, int> _dictionaryHashCode = new Dictionary<IReadOnlyCelluleTableur, int>();
	private readonly Func<IReadOnlyCelluleTableur, bool> _predicate;
	public FilteredCelluleComparer(Func<IReadOnlyCelluleTableur, bool> predicate)
	{
		_predicate = predicate;
	}
	public bool Equals(IReadOnlyCelluleTableur x, IReadOnlyCelluleTableur y)
	{
		if (ReferenceEquals(x, y))
		{
			return true;
		}

		var xIsReferenceAndOperationEtVecteur = _predicate(x);
		var yIsReferenceAndOperationEtVecteur = _predicate(y);

		if (xIsReferenceAndOperationEtVecteur != yIsReferenceAndOperationEtVecteur)
		{
			return false;
		}

		// Both cells failed the predicate, so they are equal. This agrees with GetHashCode
		// returning the constant 1 for every such cell.
		if (!xIsReferenceAndOperationEtVecteur)
		{
			return true;
		}

		if (x.Sens != y.Sens)
		{
			return false;
		}

		// Lists of different lengths are rejected here, before the element-by-element comparison.
		if (x.ValeursParentes.Count != y.ValeursParentes.Count)
		{
			return false;
		}

		var isValeurParenteEqual = _comparerReadOnlyCollectionWithDefaultEquality.Equals(x.ValeursParentes, y.ValeursParentes);

		return isValeurParenteEqual;
	}

	public int GetHashCode(IReadOnlyCelluleTableur obj)
	{
		if (!_predicate(obj))
		{
			return 1;
		}

		if (!_dictionaryHashCode.ContainsKey(obj))
		{
			// Hashes the values of ValeursParentes together with Sens, by way of AjouterEnFin.
			// Equal cells therefore get equal hashes.
			_dictionaryHashCode.Add(obj, HashCodeHelper.GetHashCode(obj.ValeursParentes.AjouterEnFin(obj.Sens).ToArray()));
		}

		return _dictionaryHashCode[obj];
	}
}
