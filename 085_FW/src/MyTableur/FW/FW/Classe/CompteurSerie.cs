using System.Collections.Generic;
using System.Drawing;

namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// Readonly struct: copies are cheap and immutable, but the list in Valeurs is shared by
	/// reference, not copied.
	/// </summary>
	public readonly struct CompteurSerie
	{
		#region Attributs

		private readonly double _valeur;

		private readonly IReadOnlyList<double> _valeurs;

		private readonly double _borneMax;

		private readonly double _borneMin;

		private readonly Color _couleur;

		private readonly string _rangeReportCellule;

		#endregion Attributs

		#region Constructeur

		/// <summary>
		/// Instance de <see cref="CompteurSerie"/>.
		/// </summary>
		public CompteurSerie(double valeur, IReadOnlyList<double> valeurs, double borneMin, double borneMax, Color couleur, string rangeReportCellule)
		{
			// Bounds are stored without checking that the minimum is below the maximum, nor that
			// the value falls between them.
			_valeur = valeur;
			_valeurs = valeurs;
			_borneMax = borneMax;
			_borneMin = borneMin;
			_couleur = couleur;
			_rangeReportCellule = rangeReportCellule;
		}
		#endregion Constructeur

		#region Proprietés de la classe CompteurSerie

		/// <summary>
		/// Valeur à la cellule correspondant à l'axe des values
		/// </summary>
		public double Valeur => _valeur;

		/// <summary>
		/// Valeurs de la sérié
		/// </summary>
		public IReadOnlyList<double> Valeurs => _valeurs;

		/// <summary>
		/// Valeur haute de la grille
		/// </summary>
		public double BorneMax => _borneMax;

		/// <summary>
		/// Valeur basse de la grille
		/// </summary>
		public double BorneMin => _borneMin;

		/// <summary>
		/// Couleur du compteur
		/// </summary>
		public Color Couleur => _couleur;

		/// <summary>
		/// Permet de savoir sur quelle cellule va se baser la valeur du compteur
		/// </summary>
		public string RangeReportCellule => _rangeReportCellule;

		#endregion Proprietés de la classe CompteurSerie
	}
}
