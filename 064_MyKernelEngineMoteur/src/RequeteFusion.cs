/*
 * Collects the tags of one fused request alongside its record size and the number of tags
 * expected, so callers can check when collection is complete.
 */
using System.Collections.Generic;

namespace MyKernel.Engine.Moteur
{
    public sealed class RequeteFusion
    {
        readonly int _nbTagsAttendus;
        readonly int _tailleDeLenregistrement;
        readonly List<ITag> _listeTags;

        public RequeteFusion(int tailleEnregistrement, int nbTagAttendu)
        {
            this._tailleDeLenregistrement = tailleEnregistrement;
            this._nbTagsAttendus = nbTagAttendu;
            this._listeTags = new List<ITag>();
        }

        int Get_NbTagsAttendus()
        {
            return this._nbTagsAttendus;
        }

        internal int Get_TailleDeLenregistrement()
        {
            return this._tailleDeLenregistrement;
        }

        /// <summary>
        /// Complete only on an exact match: with 3 expected, 2 or 4 collected tags both give false.
        /// </summary>
        internal bool Retour_Nombre_De_Tags_Attendu_Obtenu()
        {
            return this.ObtenirTags().Count == this.Get_NbTagsAttendus();
        }

        internal IReadOnlyList<ITag> ObtenirTags()
        {
            return this._listeTags;
        }

        /// <summary>
        /// Tags are appended without deduplication, so adding one twice counts twice.
        /// </summary>
        public void AddTag(ITag tag)
        {
            this._listeTags.Add(tag);
        }
    }
}
