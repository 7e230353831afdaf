/*
 * Keeps the ordered EdiElement children for subclasses. Indexes are zero-based and go straight to
 * List<T>, so out-of-range reads or replacements throw, and ReplaceChild cannot grow the list.
 */
using System.Collections.Generic;

namespace DataAccess
{
    internal class ElementList : BaseCommand
    {
        private IList<EdiElement> children = new List<EdiElement>();

        public ElementList() { }

        public void ClearChildren()
        {
            children.Clear();
        }

        public int GetSize()
        {
            return children.Count;
        }

        public void AddChild(EdiElement d)
        {
            children.Add(d);
        }

        public EdiElement GetChild(int d)
        {
            return children[d];
        }

        public void ReplaceChild(EdiElement d, int g)
        {
            children[g] = d;
        }
    }
}
