namespace MyKernel.BI.BI.Classe
{
	public abstract partial class SourceProjetBase
	{
		/// <summary>
		/// Projet principal de la source (appelé par ChargerModeleEtConnexion).
		/// </summary>
		public abstract Projet GetProjet();
	}
}
