using System.Collections.Generic;
using System.Linq;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// What the merge command does with the selected blocks: several blocks that fill their
    /// rectangle merge; otherwise a selected block that holds a report over several columns splits.
    /// </summary>
    internal static class BlocCacheHolder
    {
        internal static EnumEtatFusion aft(IEnumerable<IBlocVM> blocs)
        {
            List<IBlocVM> selection = blocs.ToList();
            if (selection.Count > 1 && BlocCellExtensions.IsRectangleRempli(selection))
            {
                return EnumEtatFusion.FusionPossible;
            }
            return selection.Any(b => b.HasReport && b.ColonneSpan >= 2) ? EnumEtatFusion.DefusionPossible : EnumEtatFusion.Impossible;
        }

        /// <summary>The merge command's label for the state.</summary>
        internal static string aft(EnumEtatFusion etat) => etat == EnumEtatFusion.DefusionPossible ? Traduction.rs_DefusionnerCellules : Traduction.rs_FusionnerCellules;
    }
}
