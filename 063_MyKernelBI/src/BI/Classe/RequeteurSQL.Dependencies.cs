namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// La base lue en lecture seule par RequeteurSQL.LireAvecRetourLigne (aucun membre lu).
	/// </summary>
	public sealed class BddReadOnly
	{
	}

	/// <summary>
	/// Attributs de colonne demandés à RequeteurSQL.LireAvecRetourLigne (aucun membre lu).
	/// </summary>
	public enum EnumColonneBddTypeAttribut
	{
	}
}

namespace MyKernel.BI.BI.Interface
{
	/// <summary>
	/// Canal d'événements d'une lecture (RequeteurSQL.LireAvecRetourLigne ; aucun membre appelé).
	/// </summary>
	public interface IEvantsCanal
	{
	}
}
