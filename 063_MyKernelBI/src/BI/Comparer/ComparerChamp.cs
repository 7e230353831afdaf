/*
 * Treats two Champ or IIdentifiable objects as equal when x == y or their Identifiant values
 * match. It hashes by Identifiant, so equal items get equal hash codes.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Comparer
{
	/// <inheritdoc />
	public sealed class ComparerChamp : IEqualityComparer<Champ>, IEqualityComparer<IIdentifiable>
	{
		/// <inheritdoc />
		public ComparerChamp()
		{

		}

		/// <inheritdoc />
		public bool Equals(Champ x, Champ y)
		{
			// A null x with a non-null y throws when Identifiant is read.
			return x == y || x.Identifiant == y.Identifiant;
		}

		/// <inheritdoc />
		public int GetHashCode(Champ obj)
		{
			return obj.Identifiant.GetHashCode();
		}

		/// <inheritdoc />
		public bool Equals(IIdentifiable x, IIdentifiable y)
		{
			return x == y || x.Identifiant == y.Identifiant;
		}

		/// <inheritdoc />
		public int GetHashCode(IIdentifiable obj)
		{
			return obj.Identifiant.GetHashCode();
		}
	}
}
