using System.Linq;

namespace MyPage.RUI.VueModele
{
    internal sealed partial class AddRowAction
    {
        /// <summary>The blocks selected before the row changed are selected again among the tab's blocks read anew.</summary>
        private void RefaireSelection()
        {
            foreach (BlocVM bloc in _Onglet.Blocs.OfType<BlocVM>().Where(b => _SelectionEstce.OfType<BlocVM>().Any(s => s.ObjetBinded == b.ObjetBinded)))
            {
                bloc.IsSelected = true;
            }
        }
    }
}
