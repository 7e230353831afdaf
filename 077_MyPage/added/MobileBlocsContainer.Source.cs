using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;

namespace MyPage.RUI.VueModele
{
    internal sealed partial class MobileBlocsContainer
    {
        /// <summary>The tab's blocks in their mobile order; blocks never placed follow the grid, row by row.</summary>
        private static List<Bloc> GetSource(List<Bloc> blocs)
            => blocs.OrderBy(b => b.IndexMobile).ThenBy(b => b.Ligne).ThenBy(b => b.Colonne).ToList();
    }
}
