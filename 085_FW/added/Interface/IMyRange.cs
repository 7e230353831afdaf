using System;
using System.Collections.Generic;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Plage de cellules d'un tableur (membres repris de la région "Implementation IMyRange" des
	/// implémentations et des appels de TableurBase).
	/// </summary>
	public partial interface IMyRange
	{
		bool IsPourGraphAutonome { get; }

		IMyWorksheet Parent { get; }

		object Valeur { get; }

		string Texte { get; }

		string AdresseFixe { get; }

		string AdresseAbsolue { get; }

		string Adresse { get; }

		int Colonne { get; }

		int Ligne { get; }

		string NomFeuille { get; }

		string Commentaire { get; set; }

		bool IsMultiRange { get; }

		List<IMyRange> SousRanges { get; }

		void Merge();

		void Insert(int taille, bool vertical);

		void Delete(int taille, bool vertical);

		IMyRange CalculOffset(int offsetColumn, int offsetRow, int width, int height);

		void UnMerge();

		void FermerDrill();

		void Drill(bool isRowLevel);

		void UnDrill();

		IMyRange GetRange(int x, int y);

		IMyRange GetRange(int x, int y, int hauteur, int largeur);

		IMyRange GetRangeWithoutFusion(int x, int y);

		IMyRange GetRangePremiereCellule();

		IEnumerable<List<IMyRange>> GetRanges();

		int GetNbLigne();

		int GetNbColonne();

		object[,] GetValeurs(bool returnTermineParEspace, bool isConserverType, Action<int, int> step = null);

		int Count();

		void Selectionner();

		int GetTailleMerge(bool horizontal);

		IMyRange Resize(int x, int y);

		bool IsSansValeur(List<IMyRange> fusions);

		EnumEtatCondition HasAlerteActive();

		void NettoyerContenu();

		void SupprimerCommentaire();

		List<double> RecupererDimension(bool vertical);

		void Redimensionner(List<double> largeurs, bool vertical);

		Tuple<bool, bool> IsRangeInfini();

		void Dimensionner(double largeur);

		void Coloriser(int coulR, int coulG, int coulB);
	}
}
