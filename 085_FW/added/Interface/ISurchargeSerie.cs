using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Surcharge d'une série de graphique.
	/// </summary>
	public partial interface ISurchargeSerie
	{
		/// <summary>Name of the series that the override applies to.</summary>
		string NomSerie { get; }

		/// <summary>Category (point) of the series that a detail override applies to.</summary>
		string Categorie { get; }

		/// <summary>The override applies to one point of the series, not to the whole series.</summary>
		bool IsDetail { get; }

		System.Drawing.Color? Couleur { get; }

		EnumTypeGraphique Type { get; }

		/// <summary>The override gives the series a type of its own.</summary>
		bool IsTypeRedefini { get; }

		bool? IsAxeSecondaire { get; }
	}
}
