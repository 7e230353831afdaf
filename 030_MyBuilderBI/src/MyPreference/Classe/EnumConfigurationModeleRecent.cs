/*
 * Kinds of recent model configuration. The numbers are explicit and skip 5 and 6, so each name
 * keeps its value even if members are reordered.
 */
namespace MyBuilder.BI.MyPreference.Classe
{
	public enum EnumConfigurationModeleRecent
	{
		MySystemLocal = 1,
		Excel = 2,
		Texte = 3,
		MySystemTCPIP = 4,
		WebService = 7,
		ConfigurationFichier = 8,
		ConfigurationRequete = 9,
		ConfigurationTable = 10,
		ControlesProDossier = 11,
		Rapport = 12
	}
}
