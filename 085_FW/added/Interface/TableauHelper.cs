using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTableur.FW.FW.Interface
{
	public static partial class TableauHelper
	{
		/// <summary>
		/// Vue du tableau donnant, pour chaque cellule, ses alertes (null pour une cellule nulle).
		/// </summary>
		public static ITableau<IReadOnlyCollection<IAlerte>> GetAlertes(this ITableau<IReadOnlyCelluleTableur> tableau)
		{
			return new TableauSelect<IReadOnlyCelluleTableur, IReadOnlyCollection<IAlerte>>(tableau, i => i?.Alertes);
		}

		/// <summary>
		/// Vue du tableau donnant, pour chaque cellule, son masque (null pour une cellule nulle).
		/// </summary>
		public static ITableau<string> GetMasques(this ITableau<IReadOnlyCelluleTableur> tableau)
		{
			return new TableauSelect<IReadOnlyCelluleTableur, string>(tableau, i => i?.Masque);
		}

		private sealed class TableauSelect<T, U> : ITableau<U>
		{
			private readonly ITableau<T> _Inner;
			private readonly Func<T, U> _Select;

			public TableauSelect(ITableau<T> inner, Func<T, U> select)
			{
				_Inner = inner;
				_Select = select;
			}

			public U this[int x, int y] => _Select(_Inner[x, y]);

			public int Largeur => _Inner.Largeur;

			public int Hauteur => _Inner.Hauteur;

			public IEnumerable<U> Enumerer() => _Inner.Enumerer().Select(_Select);
		}
	}
}
