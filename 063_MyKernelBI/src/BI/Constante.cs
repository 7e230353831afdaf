using MyCore.FW.Helper;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI
{
	/// <summary>
	/// Classe regroupant diverses constantes dont MyKernel a besoin
	/// </summary>
	public static partial class Constante
	{
		/// <summary>
		/// Valeur à vide.
		/// </summary>
		public const string EMPTY = "<Empty>";

		/// <summary>
		/// Valeur pour tout selectionner
		/// </summary>
		public const string ALL = "<All>";

		/// <summary>
		/// <inheritdoc cref="Traduction.rs_NoValueString"/>
		/// </summary>
		public const string NOVALUE = "<NoValue>";

		/// <summary>
		/// Valeur pour tout selectionner grise
		/// </summary>
		public const string ALL_GRAY = "<all>";

		/// <summary>
		/// Valeur de masquage des blobs
		/// </summary>
		public const string VALEUR_MASQUAGE_BLOB = "(Blob)";


		/// <summary>
		/// constante string {Value} pour faire des gène de {Value} a l'interieur des label de bouton, menu item, etc
		/// </summary>
		public const string ACCOLADE_VALEUR = "{Value}";

		/// <summary>
		/// Admin
		/// </summary>
		public const string ADMIN = "Admin";

		/// <summary>
		/// Datawarehouse
		/// </summary>
		public const string DATAWAREHOUSE = "Datawarehouse";


		/// <summary>
		/// Nom du complément
		/// </summary>
		public const string NOM_COMPLEMENT_CPMX = "Additional";


		/// <summary>
		/// Extension de fichier des compléments de modèle.
		/// </summary>
		public const string EXTENSION_COMPLEMENT_MODELE = ".cpmx";




		/// <summary>
		/// Extension de fichier csv
		/// </summary>
		public const string EXTENSION_CSV = ".csv";

		/// <summary>
		/// Extension des fichiers exportés
		/// </summary>
		public const string EXTENSION_EXPORT_MODELES = ".exp";

		/// <summary>
		/// Filtre d'export des modèles TelbeZa
		/// </summary>
		public static string FiltreExportMySystem
		{
			get
			{
				// The export filter lists .cpmx first and .exp last; the import filter reverses
				// this so the first entry is the default choice.
				return string.Format("{0} (*{1}) |*{1}|Crystal (*.rpt) |*.rpt|{0} (*{2}) |*{2}", Traduction.rs_SourceTelbeZa, Constante.EXTENSION_COMPLEMENT_MODELE, Constante.EXTENSION_EXPORT_MODELES);
			}
		}


		/// <summary>
		/// Filtre d'import des modèles TelbeZa et Crystal Report
		/// </summary>
		public static string FiltreImportMySystem
		{
			get
			{
				// The pipe-separated pairs follow the file dialog Filter format of
				// description|pattern.
				return string.Format("{0} (*{1}) |*{1}|Crystal (*.rpt) |*.rpt|{0} (*{2}) |*{2}", Traduction.rs_SourceTelbeZa, Constante.EXTENSION_EXPORT_MODELES, Constante.EXTENSION_COMPLEMENT_MODELE);
			}
		}

		/// <summary>
		/// Extension des fichiers de licence commerciale exportés
		/// </summary>
		public const string EXTENSION_EXPORT_LICENCE_COMMERCIALE = ".mrext";

		/// <summary>
		/// Extensions acceptées à l'import
		/// </summary>
		public const string EXTENSION_IMPORT = EXTENSION_EXPORT_MODELES + ";" + EXTENSION_EXPORT_LICENCE_COMMERCIALE;

		/// <summary>
		/// Extension des fichiers de fournisseur exportés
		/// </summary>
		public const string EXTENSION_EXPORT_PROVIDER = ".src";


		/// <summary>
		/// La limite du nombre d'éléments que l'IHM peut accepter.
		/// </summary>
		public const int NOMBRE_PRODUIT_CARTESIEN_MAX_DEFAUT = 6;

		/// <summary>
		/// Coefficient fusible pour les multireport
		/// </summary>
		public const int COEFF_FUSIBLE_MULTIREPORT = 3000000;


		/// <summary>
		/// Coefficient fusible pour les tableaux
		/// </summary>
		public const int COEFF_FUSIBLE_TABLEAU = 1000000;

		/// <summary>
		/// Coefficient fusible pour les listings
		/// </summary>
		public const int COEFF_FUSIBLE_LISTING = 1000000;


		/// <summary>
		/// La mémoire allouer par défaut.
		/// </summary>
		public const int MAX_RAM_ALLOWED = 2;

		/// <summary>
		/// Fusible pour les zebrage.
		/// </summary>
		public const int FUSIBLE_ZEBRAGE = 1000;


		/// <summary>
		/// Timeout TF.
		/// </summary>
		public const int TIMEOUT_TF = 300000;


		/// <summary>
		/// Nombre de minute du tiemout TU pending request
		/// </summary>
		public static readonly TimeSpan DEFAULT_TIMEOUT = new TimeSpan(0, 2, 0);

		/// <summary>
		/// Le timeout par défaut.
		/// </summary>
		public const int TIMEOUT_TU = 10000;


		/// <summary>
		/// Mot clé de classe dye Freemium MySystem
		/// </summary>
		public const string FREEMIUM_MYSYSTEM = "MySystem";

		/// <summary>
		/// Mot clé de classe dye Freemium WebService
		/// </summary>
		public const string FREEMIUM_WEBSERVICES = "WebServices";

		/// <summary>
		/// Collation pour les base EF.
		/// </summary>
		public const string EF_COLLATION_INSENSITIVE = "NOCASE";
	}
}
