/*
 * Collection of elements, each paired with an integer index through IMyIndex. It can start empty,
 * be filled from already paired items, or number plain items through EnumererAvecIndex starting at
 * an offset.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using System.Collections.Generic;

namespace GalroVik.FW.Classe
{
    public sealed class IndexKeyedCollection<T> : MyKeyedCollection<T, IMyIndex<T>>
    {
        public IndexKeyedCollection()
        {
        }

        public IndexKeyedCollection(IEnumerable<IMyIndex<T>> valeurs)
            : this()
        {
            this.AddRange(valeurs);
        }

        public IndexKeyedCollection(IEnumerable<T> valeurs, int decallage = 0)
            : this(valeurs.EnumererAvecIndex(decallage))
        {
        }

        public void Add(T element, int index)
        {
            this.Add(element.ToMyIndex(index));
        }
    }
}
