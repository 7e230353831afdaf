namespace MyKernel.BI.Execution.Helper
{
	/// <summary>
	/// What LocalisationHelper reads and that its file does not hold: the names of its embedded reference lists, and a name key's
	/// text.
	/// </summary>
	public static partial class LocalisationHelper
	{
		private static class Constante
		{
			public const string NomFichierCodePostauxRessource = "MyKernel.BI.Resources.Localisation.";
			public const string NomFichierFormatsPays = "Pays";
			public const string NomFichierJSON_Regions = "Regions";
			public const string NomFichierJSON_Departements = "Departements";
			public const string NomFichierJSON_CodePostaux = "CodePostaux";
			public const string NonTrouve = " : ressource non trouvée";
		}

		private readonly partial struct NameKey
		{
			public string GetValeur() => valeur;
		}
	}
}
