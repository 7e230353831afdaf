namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Ce que la copie d'une cellule reprend (appelant : le menu de test de la fenêtre principale).
	/// </summary>
	public enum EnumCopierCellule
	{
		/// <summary>Les valeurs et les formats.</summary>
		Copier_Tout
	}

	/// <summary>
	/// Ce que devient une formule copiée.
	/// </summary>
	public enum EnumFormuleCopierCellule
	{
		/// <summary>La formule est remplacée par sa valeur.</summary>
		CopierValeur
	}

	/// <summary>
	/// L'opération faite entre la cellule copiée et la cellule cible.
	/// </summary>
	public enum EnumComplementCopierCellule
	{
		/// <summary>La cible prend la copie telle quelle.</summary>
		Aucun
	}
}
