/*
 * Carries every setting needed to draw one chart: series, sizes, colours, title and legend
 * positions, and masks. A matching *Redefini flag marks the settings that are overrides. All
 * members are public readonly fields set once by the constructor and never validated or changed
 * here. The readonly fields stop reassignment only: the List fields and the delegate are stored by
 * reference. A caller's list is therefore shared, and later changes to it are visible through this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// Informations sur un graphique
	/// </summary>
	public sealed class GraphiqueProperties
	{
		#region Attributs

		/// <summary>
		/// A pair of flags, one per value axis, read alongside MasqueAxePrincipalAutonome and
		/// MasqueAxeSecondaireAutonome.
		/// </summary>
		public readonly bool IsMasqueMillierAxePrincipal;
		public readonly bool IsMasqueMillierAxeSecondaire;

		/// <summary>
		/// Stored as given, with no copy and no null check. Adding to or removing from this list
		/// after construction changes what every holder of the object sees.
		/// </summary>
		public readonly List<GraphiqueSerie> Series;

		public readonly List<ISurchargeSerie> SurchargeSeries;

		/// <summary>
		/// The integers are not checked against the length of Series here, so an out-of-range index
		/// only shows up where it is used.
		/// </summary>
		public readonly List<int> TotalSeriesIndex;

		public readonly string Titre;

		public readonly string Identifiant;

		public readonly bool IsAjusterTaille;

		public readonly int Height;

		public readonly int Width;

		public readonly EnumPositionTitreGraphique PositionTitre;

		public readonly EnumPositionLegendeGraphique PositionLegende;

		public readonly Color BackgroundColor1;

		public readonly Color BackgroundColor2;

		public readonly bool IsCoinsArrondi;

		public readonly EnumEpaisseurBordure Border;

		public readonly Color BorderColor;

		public readonly Color TotalColor;

		/// <summary>
		/// Together with NegativeColor and TotalColor, these colours are stored for the consumer to
		/// apply. This class does not choose among them.
		/// </summary>
		public readonly Color PositiveColor;

		public readonly Color NegativeColor;

		public readonly EnumTypeGraphique TypeGraphe;

		public readonly bool IsAfficheLibelleIndicateur;

		/// <summary>
		/// IsRedefinition marks the whole chart as an override. Each *Redefini field below marks
		/// whether its setting is overridden, so a consumer can tell explicit values from inherited
		/// ones.
		/// </summary>
		public readonly bool IsRedefinition;

		public readonly bool HeightRedefini;

		public readonly bool WidthRedefini;

		public readonly bool PositionRedefini;

		public readonly bool PositionTitreRedefini;

		public readonly bool PositionLegendeRedefini;

		public readonly bool BackgroundColor1Redefini;

		public readonly bool BackgroundColor2Redefini;

		public readonly bool TypeGrapheRedefini;

		public readonly bool IsCoinsArrondisRedefini;

		public readonly bool BorderRedefini;

		public readonly bool BorderColorRedefini;

		/// <summary>
		/// IsAutonome is stored next to the *Autonome mask fields. How they interact is decided by
		/// the code that reads them.
		/// </summary>
		public readonly bool IsAutonome;

		public readonly string Commentaire;

		public readonly string MasqueAxePrincipalAutonome;

		public readonly string MasqueAxeSecondaireAutonome;

		/// <summary>
		/// A list of strings stored by reference, like Series, so its contents can change after
		/// construction.
		/// </summary>
		public readonly List<string> MasqueCategorieAutonome;

		/// <summary>
		/// Stored as given, with no range check. Zero or negative values are accepted.
		/// </summary>
		public readonly int NbDimensionXValue;

		/// <summary>
		/// A predicate over two strings. It may be null, since it is stored without a check, and it
		/// is only invoked by code that reads this object.
		/// </summary>
		public readonly Func<string, string, bool> IsSurchargeSerieApplicableFunc;
		#endregion Attributs

		#region Constructeur

		/// <summary>
		/// Instancie <see cref="GraphiqueProperties"/>
		/// </summary>
		/// <param name="identifiant">Identifiant du graphique</param>
		/// <param name="titre">Titre du graphique</param>
		/// <param name="series">Serie du graphique</param>
		/// <param name="totalSeriesIndex">Index des séries qui comptent pour le total</param>
		/// <param name="surchargeSeries">Surcharge sur la série</param>
		/// <param name="commentaire">Commentaire sur le graphique</param>
		public GraphiqueProperties(string identifiant, bool isMasqueMillierAxePrincipal,
			bool isMasqueMillierAxeSecondaire,
			string titre,
			EnumTypeGraphique typeGraphe,
			bool isAfficheLibelleIndicateur,
			List<GraphiqueSerie> series,
			List<int> totalSeriesIndex,
			bool isAjusterTaille,
			int height,
			int width,
			EnumPositionTitreGraphique positionTitre,
			EnumPositionLegendeGraphique positionLegende,
			Color backgroundColor1,
			Color backgroundColor2,
			bool isCoinsArrondi,
			EnumEpaisseurBordure border,
			Color borderColor,
			Color totalColor,
			Color positiveColor,
			Color negativeColor,
			List<ISurchargeSerie> surchargeSeries,
			bool isRedefinition,
			bool heightRedefini,
			bool widthRedefini,
			bool positionRedefini,
			bool positionTitreRedefini,
			bool positionLegendeRedefini,
			bool backgroundColor1Redefini,
			bool backgroundColor2Redefini,
			bool typeGrapheRedefini,
			bool isCoinsArrondisRedefini,
			bool borderRedefini,
			bool borderColorRedefini,
			bool isAutonome,
			string commentaire,
			string masqueAxePrincipalAutonome,
			string masqueAxeSecondaireAutonome,
			List<string> masqueCategorieAutonome,
			int nbDimensionXValue,
			Func<string, string, bool> isSurchargeSerieApplicableFunc)
		{

			// The constructor parameters come in a different order from the fields. Many of them
			// are adjacent bools or Colors, so swapping two positional arguments of the same type
			// still compiles and silently sets the wrong setting.
			IsMasqueMillierAxePrincipal = isMasqueMillierAxePrincipal;
			IsMasqueMillierAxeSecondaire = isMasqueMillierAxeSecondaire;
			Series = series;
			TotalSeriesIndex = totalSeriesIndex;
			SurchargeSeries = surchargeSeries;
			IsAjusterTaille = isAjusterTaille;
			Height = height;
			Width = width;
			PositionTitre = positionTitre;
			PositionLegende = positionLegende;
			BackgroundColor1 = backgroundColor1;
			BackgroundColor2 = backgroundColor2;
			IsCoinsArrondi = isCoinsArrondi;
			Border = border;
			BorderColor = borderColor;
			TotalColor = totalColor;
			PositiveColor = positiveColor;
			NegativeColor = negativeColor;
			TypeGraphe = typeGraphe;
			Titre = titre;
			Identifiant = identifiant;
			IsAfficheLibelleIndicateur = isAfficheLibelleIndicateur;
			HeightRedefini = heightRedefini;
			WidthRedefini = widthRedefini;
			PositionRedefini = positionRedefini;
			PositionTitreRedefini = positionTitreRedefini;
			PositionLegendeRedefini = positionLegendeRedefini;
			BackgroundColor1Redefini = backgroundColor1Redefini;
			BackgroundColor2Redefini = backgroundColor2Redefini;
			TypeGrapheRedefini = typeGrapheRedefini;
			IsCoinsArrondisRedefini = isCoinsArrondisRedefini;
			BorderRedefini = borderRedefini;
			BorderColorRedefini = borderColorRedefini;
			IsRedefinition = isRedefinition;
			IsAutonome = isAutonome;
			Commentaire = commentaire;
			MasqueAxePrincipalAutonome = masqueAxePrincipalAutonome;
			MasqueAxeSecondaireAutonome = masqueAxeSecondaireAutonome;
			MasqueCategorieAutonome = masqueCategorieAutonome;
			NbDimensionXValue = nbDimensionXValue;
			IsSurchargeSerieApplicableFunc = isSurchargeSerieApplicableFunc;
		}
		#endregion Constructeur
	}
}
