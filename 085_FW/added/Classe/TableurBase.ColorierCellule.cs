using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe;

public abstract partial class TableurBase
{
	/// <summary>
	/// Colorie la cellule (ligne, colonne), en base 0, de la feuille active et la rend.
	/// </summary>
	public IMyRange ColorierCellule(int ligne, int colonne, int coulR, int coulG, int coulB)
	{
		var cellule = GetFeuilleActive().GetRange(colonne + 1, ligne + 1);
		cellule.Coloriser(coulR, coulG, coulB);
		return cellule;
	}
}
