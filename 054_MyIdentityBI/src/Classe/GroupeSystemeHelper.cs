/*
 * Returns the first group, in sequence order, that owns a category equivalent to the given one, or
 * null when no group does.
 */
using System.Collections.Generic;
using MyIdentity.BI.Classe;
using System.Linq;

namespace MyIdentity.BI.Classe
{
    public static class GroupeSystemeHelper
    {
        public static GroupeSysteme GetGroupeSysteme(this IEnumerable<GroupeSysteme> groupes, CategorieSysteme categorie)
        {
            return groupes.FirstOrDefault(a => a.Categories.Any(b => b.IsEquivalentTo(categorie)));
        }
    }
}
