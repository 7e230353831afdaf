using System.Threading.Tasks;

namespace MyTableur.FW.FW.Interface
{
	public static partial class MyRangeHelper
	{
		/// <summary>
		/// La plage de même taille, décalée du nombre de lignes et de colonnes donné.
		/// </summary>
		public static Task<IMyRange> DecalerDeAsync(this IMyRange range, int lignes, int colonnes)
		{
			return Task.Run(() => range.CalculOffset(colonnes, lignes, range.GetNbColonne(), range.GetNbLigne()));
		}
	}
}
