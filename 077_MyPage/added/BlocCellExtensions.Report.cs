using System.Collections.Generic;
using System.Linq;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

internal static partial class BlocCellExtensions
{
    /// <summary>The first of the blocks that holds a report, which a merge keeps.</summary>
    internal static BlocVM GetPremierBlocAvecReport(this IEnumerable<IBlocVM> blocs) => blocs.OfType<BlocVM>().FirstOrDefault(b => b.HasReport);
}
