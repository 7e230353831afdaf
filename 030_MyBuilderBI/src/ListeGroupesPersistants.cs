/*
 * Wraps a private list of GroupePersistantDico items, which the empty constructor leaves null.
 */
using System.Collections.Generic;

using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI
{
    internal sealed class ListeGroupesPersistants
    {
        private List<GroupePersistantDico>
            groupes;

        public ListeGroupesPersistants()
        {
        }
    }
}
