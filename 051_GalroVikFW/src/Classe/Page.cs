using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// permet de gérer un résultat paginé (page de x lignes)
    /// </summary>
    [DataContract(Name = "Paging", Namespace = "TelbeZa.DataContract")]
    public sealed class Page<T> : IEnumerable<T>
    {
        //liste des lignes de la page
        [DataMember(Name = "Items")]
        public readonly List<T> Elements;

        /// <other></other>
        public Page()
        {
            // Created in the constructor, but data contract deserialization skips constructors, so
            // the readonly list is filled by the serializer and not set here.
            Elements = new List<T>();
        }

        /// <other/>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerating a page walks its list directly, so adding to Elements during a foreach
            // throws.
            return Elements.GetEnumerator();
        }

        /// <other/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
