using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Groupe d'éléments sous une clé.
    /// </summary>
    public sealed class MyGroupe<TCle, TElement> : IGrouping<TCle, TElement>
    {
        private readonly TCle cle;
        private readonly List<TElement> elements;

        public MyGroupe(TCle cle, IEnumerable<TElement> elements)
        {
            this.cle = cle;
            this.elements = elements.ToList();
        }

        public TCle Key => cle;

        public IEnumerator<TElement> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
