/*
 * Builds a tree of row groups. Each node has a key row, a depth, child groups and its own list of
 * rows. Leaf groups are reached depth-first through GetGroupeFinaux. Intersection compares two
 * groups' rows through a lazily built set of each group's rows. The constructors with a count add
 * a chain of nested single-key groups count levels deep.
 */
using System.Collections;
using System.Diagnostics;
using GalroVik.FW.Diagnostics;

namespace MyKernel.BI.Execution.Classe
{
    [DebuggerDisplay("DebugCurrentCle = {" + nameof(DebugCurrentCle) + "}, Key = {" + nameof(Key) + "}")]
    public sealed class MyGroupe : IGrouping<Enregistrement, Enregistrement>
    {
        private readonly EspionGC gcTracker;
        /// <summary>
        /// One more than the key index, so depth 1 makes DebugCurrentCle read cell 0 of Key.
        /// </summary>
        private readonly int depth;
        private readonly bool addedFromFixedTri;
        private readonly List<MyGroupe> subGroups;
        /// <summary>
        /// Built on the first Intersection call from the rows present at that time; rows added
        /// later are not in it.
        /// </summary>
        private HashSet<Enregistrement> uniqueRecords;
        private readonly List<Enregistrement> records;
        private readonly Enregistrement key;

        private MyGroupe()
        {
            this.gcTracker = EspionGC.Creer(this);
        }
        
        /// <summary>
        /// Initialise
        /// </summary>
        internal MyGroupe(Enregistrement enregistrement, int profondeur,bool isAjoutedFromTriFixed) : this()
        {
            this.subGroups = new List<MyGroupe>();
            this.records = [enregistrement];
            this.key = enregistrement;
            this.depth = profondeur + 1;
            this.addedFromFixedTri = isAjoutedFromTriFixed;
        }

        /// <summary>
        /// count 2 nests two more groups below this one, at depths profondeur + 2 and profondeur +
        /// 3, each holding the same row; count 0 adds none.
        /// </summary>
        internal MyGroupe(Enregistrement enregistrement, int profondeur,bool isAjoutedFromTriFixed, int count) : this(enregistrement, profondeur, isAjoutedFromTriFixed)
        {
            if (count != 0)
            {
                Groupes.Add(new MyGroupe(enregistrement, profondeur + 1, isAjoutedFromTriFixed, count - 1));
            }
        }

        /// <summary>
        /// The key is clef if given, otherwise the first row. With no clef and no rows, Key stays
        /// null.
        /// </summary>
        public MyGroupe(IEnumerable<Enregistrement> enregistrements, Enregistrement clef = null, int indexClef = 0) : this()
        {
            this.subGroups = new List<MyGroupe>();
            this.records = enregistrements.ToList();
            if (clef != null)
            {
                this.key = clef;
            }
            else if (this.Enregistrements.Count != 0)
            {
                this.key = this.Enregistrements[0];

            }
            this.depth = indexClef + 1;
        }
 
        public MyGroupe(List<MyGroupe> groupes, Enregistrement clef, int indexClef, bool isAjoutedFromTriFixed = false) : this()
        {
            // The list is stored, not copied, so the caller and this group share it.
            this.subGroups = groupes;
            this.records = new List<Enregistrement>();
            this.addedFromFixedTri = isAjoutedFromTriFixed;
            this.key = clef;
            this.depth = indexClef + 1;
        }

        
        internal MyGroupe(List<MyGroupe> groupes, Enregistrement clef, int indexClef, bool isAjoutedFromTriFixed, int count) : this(groupes, clef, indexClef, isAjoutedFromTriFixed)
        {
            // The chain is added only when groupes is empty, and it repeats clef as both the key
            // and the single row of each level.
            if (!this.Groupes.Any() && count != 0)
            {
                this.Groupes.Add(new MyGroupe(clef, indexClef + 1, isAjoutedFromTriFixed, count - 1));
            }
        }

        public int Profondeur => this.depth;

        public bool IsAjoutedFromTriFixed => addedFromFixedTri;

        public object DebugCurrentCle => this.Key[this.Profondeur - 1];

        public List<MyGroupe> Groupes => this.subGroups;

        public List<Enregistrement> Enregistrements => this.records;

        /// <summary>
        /// A group with no child groups yields itself even if it holds rows; otherwise its leaves
        /// are yielded depth-first in list order.
        /// </summary>
        public IEnumerable<MyGroupe> GetGroupeFinaux()
        {
            if (this.Groupes.Count == 0)
            {
                yield return this;
                yield break;
            }

            foreach (MyGroupe groupe in Groupes)
            {
                foreach (MyGroupe re in groupe.GetGroupeFinaux())
                {
                    yield return re;
                }
            }
        }

        private HashSet<Enregistrement> BuildRecordSet()
        {
            // Membership uses the default equality comparer of Enregistrement.
            return this.uniqueRecords ??= new HashSet<Enregistrement>(this.Enregistrements);
        }

        public IEnumerable<Enregistrement> Intersection(MyGroupe groupe)
        {
            // Intersects a copy so that IntersectWith does not shrink this group's cached set.
            var hs = new HashSet<Enregistrement>(this.BuildRecordSet());
            hs.IntersectWith(groupe.BuildRecordSet());
            return hs;
        }

        public IEnumerator<Enregistrement> GetEnumerator()
        {
            // Enumerates this group's own rows only, not the rows of child groups.
            return this.Enregistrements.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Enregistrement Key => this.key;
    }
}
