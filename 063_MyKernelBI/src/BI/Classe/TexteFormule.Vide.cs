namespace MyKernel.BI.BI.Classe
{
	public sealed partial class TexteFormule
	{
		/// <summary>Aucun texte de formule.</summary>
		public bool IsFormuleVide() => string.IsNullOrEmpty(TexteOrigine);

		/// <summary>Aucun texte de formule.</summary>
		public bool IsNullOrEmpty() => IsFormuleVide();
	}
}
