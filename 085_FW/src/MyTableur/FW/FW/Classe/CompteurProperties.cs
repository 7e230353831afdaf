using System.Drawing;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// Information sur un compteur
	/// </summary>
	public sealed class CompteurProperties
	{
		#region Attributs

		/// <summary>
		/// Values are fixed at construction; the class has no setters, so a changed setting needs a
		/// new instance.
		/// </summary>
		private readonly CompteurSerie _serie;

		private readonly string _titre;

		private readonly string _identifiant;

		private readonly int _height;

		private readonly int _width;

		private readonly EnumPositionTitreGraphique _positionTitre;

		private readonly Color _backgroundColor1;

		private readonly Color _backgroundColor2;

		private readonly bool _isCoinsArrondi;

		private readonly EnumEpaisseurBordure _border;

		private readonly Color _borderColor;

		private readonly EnumAffichageJauge _affichage;

		private readonly string _masque;

		/// <summary>
		/// True when this gauge overrides a base chart; each flag below marks which single setting
		/// that override replaces.
		/// </summary>
		private readonly bool _isRedefinition;

		private readonly bool _heightRedefini;

		private readonly bool _widthRedefini;

		private readonly bool _positionRedefini;

		private readonly bool _positionTitreRedefini;

		private readonly bool _backgroundColor1Redefini;

		private readonly bool _backgroundColor2Redefini;

		private readonly bool _isCoinsArrondiRedefini;

		private readonly bool _borderRedefini;

		private readonly bool _borderColorRedefini;

		/// <summary>
		/// Stored and exposed as given; nothing in this class reads it.
		/// </summary>
		private readonly bool _isAutonome;

		private readonly string _commentaire;

		#endregion Attributs

		#region Constructeur

		/// <summary>
		/// Instancie <see cref="CompteurProperties"/>
		/// </summary>
		/// <param name="identifiant">Identifiant globalement unique du compteur </param>
		/// <param name="titre">Titre du compteur</param>
		/// <param name="serie">Serie du compteur</param>
		/// <param name="commentaire">Commentaire sur le graphique</param>
		public CompteurProperties(string identifiant, string titre, CompteurSerie serie,
			int height,
			int width,
			EnumPositionTitreGraphique positionTitre,
			Color backgroundColor1,
			Color backgroundColor2,
			bool isCoinsArrondi,
			EnumEpaisseurBordure border,
			Color borderColor,
			EnumAffichageJauge affichage,
			string masque,
			bool isRedefinition,
			bool heightRedefini,
			bool widthRedefini,
			bool positionRedefini,
			bool positionTitreRedefini,
			bool backgroundColor1Redefini,
			bool backgroundColor2Redefini,
			bool isCoinsArrondiRedefini,
			bool borderRedefini,
			bool borderColorRedefini,
			bool isAutonome,
			string commentaire)
		{
			// Each argument is stored as passed, with no validation, so null strings and any width
			// or height, including zero or negative, are kept as they are.
			_serie = serie;
			_height = height;
			_width = width;
			_positionTitre = positionTitre;
			_backgroundColor1 = backgroundColor1;
			_backgroundColor2 = backgroundColor2;
			_isCoinsArrondi = isCoinsArrondi;
			_border = border;
			_borderColor = borderColor;

			_affichage = affichage;
			_masque = masque;
			_isRedefinition = isRedefinition;
			_heightRedefini = heightRedefini;
			_widthRedefini = widthRedefini;
			_positionRedefini = positionRedefini;
			_positionTitreRedefini = positionTitreRedefini;
			_backgroundColor1Redefini = backgroundColor1Redefini;
			_backgroundColor2Redefini = backgroundColor2Redefini;
			_isCoinsArrondiRedefini = isCoinsArrondiRedefini;
			_borderRedefini = borderRedefini;
			_borderColorRedefini = borderColorRedefini;

			_titre = titre;
			_identifiant = identifiant;
			_isAutonome = isAutonome;
			_commentaire = commentaire;
		}

		#endregion Constructeur

		#region Proprietés de la classe CompteurProperties

		/// <summary>
		/// Serie du compteur 
		/// </summary>
		public CompteurSerie Serie => _serie;

		/// <summary>
		/// Titre du compteur
		/// </summary>
		public string Titre => _titre;

		/// <summary>
		/// Identifiant globalement unique du compteur
		/// </summary>
		public string Identifiant => _identifiant;

		/// <summary>
		/// Height and width are kept as plain integers; the unit is whatever the caller passed.
		/// </summary>
		public int Height => _height;

		public int Width => _width;

		public EnumPositionTitreGraphique PositionTitre => _positionTitre;

		/// <summary>
		/// Two background colours are stored side by side; this class does not say how they
		/// combine.
		/// </summary>
		public Color BackgroundColor1 => _backgroundColor1;

		public Color BackgroundColor2 => _backgroundColor2;

		public bool IsCoinsArrondi => _isCoinsArrondi;

		public EnumEpaisseurBordure Border => _border;

		public Color BorderColor => _borderColor;

		/// <summary>
		/// Display mode and mask are kept as given; the mask string is not checked here.
		/// </summary>
		public EnumAffichageJauge Affichage => _affichage;

		public string Masque => _masque;

		/// <summary>
		/// Permet de savoir si le graphique est une surcharge du graphique
		/// </summary>
		public bool IsRedefinition => _isRedefinition;

		/// <summary>
		/// Permet de savoir si la Height est une surcharge du graphique
		/// </summary>
		public bool HeightRedefini => _heightRedefini;

		/// <summary>
		/// Permet de savoir si la Width est une surcharge du graphique
		/// </summary>
		public bool WidthRedefini => _widthRedefini;

		/// <summary>
		/// Permet de savoir si la position est une surcharge du graphique
		/// </summary>
		public bool PositionRedefini => _positionRedefini;


		/// <summary>
		/// Permet de savoir si  la positionTitre est une surcharge du graphique
		/// </summary>
		public bool PositionTitreRedefini => _positionTitreRedefini;

		/// <summary>
		/// Permet de savoir si la backgroundColor1 est une surcharge du graphique
		/// </summary>
		public bool BackgroundColor1Redefini => _backgroundColor1Redefini;

		/// <summary>
		/// Permet de savoir si la backgroundColor2 est une surcharge du graphique
		/// </summary>
		public bool BackgroundColor2Redefini => _backgroundColor2Redefini;

		/// <summary>
		/// Permet de savoir si la isCoinsArrondi est une surcharge du graphique
		/// </summary>
		public bool IsCoinsArrondiRedefini => _isCoinsArrondiRedefini;

		/// <summary>
		/// Permet de savoir si la epaisseurbordure est une surcharge du graphique
		/// </summary>
		public bool BorderRedefini => _borderRedefini;

		/// <summary>
		/// Permet de savoir si la bordercolor est une surcharge du graphique
		/// </summary>
		public bool BorderColorRedefini => _borderColorRedefini;

		/// <summary>
		/// Exposed as given; this class attaches no meaning to it.
		/// </summary>
		public bool IsAutonome => _isAutonome;

		public string Commentaire => _commentaire;
		#endregion Proprietés de la classe CompteurProperties
	}
}
