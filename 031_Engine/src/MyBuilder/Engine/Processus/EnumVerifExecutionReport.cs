namespace MyBuilder.Engine.Processus
{
	/// <summary>
	/// Resultat de la verification d'execution du rapport
	/// </summary>
	public enum EnumVerifExecutionReport
	{
		/// <summary>
		/// Continuer
		/// </summary>
		Continuer = 0,

		/// <summary>
		/// Arret
		/// </summary>
		Arret = 1,

		/// <summary>
		/// Executer a vide
		/// </summary>
		ExecuterVide = 2,

		/// <summary>
		/// Annule
		/// </summary>
		Annule = 3,
	}
}
