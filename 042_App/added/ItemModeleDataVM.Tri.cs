using System;
using System.Linq;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model takes its place again among the items of its folder, in the order of their names.
    /// </summary>
    public partial class ItemModeleDataVM
    {
        public void SortItem()
        {
            if (Parent is null)
            {
                return;
            }
            var liste = Parent.Liste;
            int ancien = liste.ToList().FindIndex(item => ReferenceEquals(item, this));
            if (ancien < 0)
            {
                return;
            }
            int nouveau = liste.Count(item => !ReferenceEquals(item, this) && string.Compare(item.Nom, Nom, StringComparison.CurrentCultureIgnoreCase) < 0);
            if (nouveau != ancien)
            {
                liste.Move(ancien, nouveau);
            }
        }
    }
}
