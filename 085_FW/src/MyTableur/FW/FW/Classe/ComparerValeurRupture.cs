using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;

namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// Comparateur pour la classe <see cref="ValeurRupture"/>
	/// </summary>
	public sealed class ComparerValeurRupture : IEqualityComparer<ValeurRupture>
	{
		#region Constructeurs

		/// <summary>
		/// Crée un nouveau comparateur pour la classe <see cref="ValeurRupture"/>
		/// </summary>
		public ComparerValeurRupture()
		{
		}

		#endregion Constructeurs

		#region Méthodes

		/// <inheritdoc />
		public bool Equals(ValeurRupture x, ValeurRupture y)
		{
			// Two values are equal only when they have the same number of entries and each pair of
			// entries at the same index matches by object.Equals, so a null entry matches only
			// another null.
			if (x.GetLenght() != y.GetLenght())
			{
				return false;
			}

			for (var i = 0; i < x.GetLenght(); i++)
			{
				if (!object.Equals(x.GetByIndex(i), y.GetByIndex(i)))
				{
					return false;
				}
			}
			return true;
		}

		/// <inheritdoc />
		public int GetHashCode(ValeurRupture obj)
		{
			// The hash covers every value in order, which keeps it in step with the index-by-index
			// equality above.
			return HashCodeHelper.GetHashCode(obj.GetValeurs().ToArray());
		}

		#endregion Méthodes
	}
}
