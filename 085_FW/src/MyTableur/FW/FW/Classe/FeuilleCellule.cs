using System.Collections.Generic;
using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// DTO repésentant les cellules et la feuille cellule
	/// </summary>
	public sealed class FeuilleCellule
	{
		#region Attributs

		private readonly IMyWorksheet _worksheet;

		private readonly List<IMyRange> _cellules;

		#endregion Attributs
		#region Constructeur

		/// <summary>
		/// Crée un nouveau <see cref="FeuilleCellule"/>
		/// </summary>
		public FeuilleCellule(IMyWorksheet worksheet)
		{
			_worksheet = worksheet;
			// The list starts empty and is exposed directly, so callers fill it through Cellules.
			_cellules = new List<IMyRange>();
		}
		#endregion Constructeur

		#region Properties 
		public IMyWorksheet Worksheet => _worksheet;

		/// <summary>
		/// Returns the live list, not a copy; changes made by callers are seen by everyone holding
		/// this instance.
		/// </summary>
		public List<IMyRange> Cellules => _cellules;
		#endregion Properties
	}
}
