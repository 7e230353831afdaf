using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe;

public abstract partial class TableurBase
{
	/// <summary>
	/// Cellule (ligne, colonne), en base 1, de la feuille nommée.
	/// </summary>
	public IMyRange GetRange(string nomFeuille, int ligne, int colonne)
	{
		return GetFeuille(nomFeuille).GetRange(colonne, ligne);
	}
}
