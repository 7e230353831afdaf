using System.Threading.Tasks;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	public partial interface IMyRange
	{
		/// <summary>
		/// Copie la plage sur la destination comme demandé ; le commentaire n'est repris que sur demande.
		/// </summary>
		Task CopierCelluleCommeAsync(IMyRange destination, EnumCopierCellule copie, EnumFormuleCopierCellule formule, EnumComplementCopierCellule complement, bool estCopierCommentaire);
	}
}
