/*
 * Represents one row of cell values as an object array, with optional per-cell duplicate markers
 * (a bool flag and an int id per index), child rows from an aggregation, and a list of other-group
 * detail rows. The public constructors all chain down to the private one, which stores the arrays
 * it is given without copying them; the array-based constructors start with all-false, all-zero
 * markers of the row's length. The marker arrays are kept index-aligned with the cells by
 * Concatener, RetirerDerniereValeurs and RetirerValeurAt. They can also be dropped with
 * ReinitialiserIsDupliqued, or created lazily by SetDuplicatedState. Only the cell array is a data
 * member, so serialization carries the cells and nothing else.
 */
using System.Diagnostics;
using System.Runtime.Serialization;
using GalroVik.FW.Diagnostics;

#pragma warning disable CS0169


namespace MyKernel.BI.Execution.Classe
{
    [DebuggerDisplay("Taille = {" + nameof(Taille) + "}, Debug = {_Debug}")]
    [DataContract(IsReference = true, Name = "Record", Namespace = "TelbeZa.DataContract")]
    public sealed partial class Enregistrement : IReadOnlyEnregistrement
    {
        /// <summary>
        /// Assigned only by the parameterless constructor, through EspionGC.Creer(this); the other
        /// constructors leave it null.
        /// </summary>
        private readonly EspionGC gcTracker;
        /// <summary>
        /// With IsReference = true on the contract, a cell object referenced twice in a graph is
        /// serialized once and shared again on read.
        /// </summary>
        [DataMember(Name = "Table")]
        private object[] table;
        
        /// <summary>
        /// Parallel to table: entry i marks cell i. Null means the row has no markers, which
        /// GetIsDupliqued reports as (false, -1).
        /// </summary>
        private bool[] duplicatedFlags;

        /// <summary>
        /// Parallel to table and duplicatedFlags, holding the id paired with each cell's flag.
        /// </summary>
        private int[] duplicatedIds;
        
        private IReadOnlyList<Enregistrement> aggregationDetails;
        private IReadOnlyList<IReadOnlyEnregistrement> otherGroupDetails;
        /// <summary>
        /// Only the (IEnumerable&lt;object&gt;, bool) constructor can set this to true; it is never
        /// changed afterwards.
        /// </summary>
        private readonly bool isObsoletable;

        public Enregistrement()
        {
            this.gcTracker = EspionGC.Creer(this);
            this.isObsoletable = false;
        }

        /// <summary>
        /// Stores every argument by reference, so the caller's arrays and lists become this row's
        /// own storage.
        /// </summary>
        private Enregistrement(object[] valeurs, bool[] isDupliqued, int[] idsIsDupliqued, IReadOnlyList<Enregistrement> detailsAgregation, IReadOnlyList<IReadOnlyEnregistrement> detailGroupeAutre)
        {
            table = valeurs;
            duplicatedFlags = isDupliqued;
            duplicatedIds = idsIsDupliqued;
            aggregationDetails = detailsAgregation;
            DetailGroupeAutre = detailGroupeAutre;
        }
        public Enregistrement(object[] valeurs, bool[] isDupliqued, int[] idsIsDupliqued, IReadOnlyList<Enregistrement> detailsAgregation) : this(valeurs, isDupliqued, idsIsDupliqued, detailsAgregation, null)
        {
            
        }

        /// <summary>
        /// ToArray enumerates the sequence once, so a lazy source is not re-evaluated later.
        /// </summary>
        public Enregistrement(IEnumerable<object> valeurs) : this(valeurs.ToArray())
        {

        }

        public Enregistrement(IEnumerable<object> valeurs, bool isObsoletable) : this(valeurs)
        {
            this.isObsoletable = isObsoletable;
        }
        /// <summary>
        /// Builds a row of taille null cells, e.g. taille 3 gives [null, null, null] with 3 false
        /// flags and 3 zero ids.
        /// </summary>
        public Enregistrement(int taille) : this(Enumerable.Repeat<object>(null, taille).ToArray())
        {
            
        }
        
        public Enregistrement(object[] valeurs, IReadOnlyList<IReadOnlyEnregistrement> detail) : this(valeurs)
        {
            DetailGroupeAutre = detail;
        }

        /// <summary>
        /// New markers are all false and 0, with the same length as valeurs.
        /// </summary>
        public Enregistrement(object[] valeurs) : this(valeurs, new bool[valeurs.Length], new int[valeurs.Length], null)
        {
            
        }
        
        /// <summary>
        /// Méthode clonant par copie de référence au niveau de la cellule, étant des objets <b>immuables</b>.
        /// </summary>

        public Enregistrement Cloner()
        {
            // Each array and list is new, so resizing or replacing cells in the clone leaves this
            // row alone, but the cell objects and detail rows are the same instances.
            var valeurs = this.table.ToArray();
            var isDupliqued = this.duplicatedFlags?.ToArray();
            var idsIsDupliqued = this.duplicatedIds?.ToArray();
            var detailsAgregation = this.aggregationDetails?.ToArray();
            var detailGroupeAutre = this.DetailGroupeAutre?.ToList();

            return new Enregistrement(valeurs, isDupliqued, idsIsDupliqued, detailsAgregation, detailGroupeAutre);
        }
        /// <summary>
        /// Puts e2 after e1. A missing part on either side counts as empty, except markers missing on
        /// one side only, which count as unmarked cells; two rows with no markers still produce empty
        /// marker arrays, not null ones.
        /// </summary>
        public static Enregistrement Concatener(Enregistrement e1, Enregistrement e2)
        {
            var ts = e1.table;
            var tv = ts ?? Enumerable.Empty<object>();
            ts = e2.table;
            var tt = ts ?? Enumerable.Empty<object>();
            
            var bs = e1.duplicatedFlags;
            var bv = bs ?? Enumerable.Repeat(false, e2.duplicatedFlags == null ? 0 : e1.table?.Length ?? 0);
            bs = e2.duplicatedFlags;
            var bt = bs ?? Enumerable.Repeat(false, e1.duplicatedFlags == null ? 0 : e2.table?.Length ?? 0);
            
            var js = e1.duplicatedIds;
            var jv = js ?? Enumerable.Repeat(0, e2.duplicatedIds == null ? 0 : e1.table?.Length ?? 0);
            js = e2.duplicatedIds;
            var jt = js ?? Enumerable.Repeat(0, e1.duplicatedIds == null ? 0 : e2.table?.Length ?? 0);
            
            // For example, e1 with 2 cells and no markers plus e2 with 3 marked cells gives 5
            // flags: two false, then e2's three. DetailGroupeAutre from either input is not
            // carried into the result.
            var us = e1.aggregationDetails;
            var uv = us ?? Enumerable.Empty<Enregistrement>();
            us = e2.aggregationDetails;
            var ut = us ?? Enumerable.Empty<Enregistrement>();

            // When only one side has markers, the other side is padded with unmarked cells so the
            // marker arrays line up with the cells by index.
            return new Enregistrement(tv.Concat(tt).ToArray(), bv.Concat(bt).ToArray(), jv.Concat(jt).ToArray(), uv.Concat(ut).ToList());
        }
        
        /// <summary>
        /// Le tableau retourner doit etre en lecture seule
        /// </summary>
        [Obsolete("Préférer travailler directement sur l'enregistrement qui est IReadOnlyList<object>")]
        public object[] GetTableau()
        {
            // Returns the live array, so writes through it change this row.
            return table;
        }

        public int Taille => this.table.Length;

        public IReadOnlyList<IReadOnlyEnregistrement> DetailGroupeAutre
        {
            get => this.otherGroupDetails;
            set => this.otherGroupDetails = value;
        }

        /// <summary>
        /// After this, GetIsDupliqued returns (false, -1) for any index without checking the range.
        /// </summary>
        public void ReinitialiserIsDupliqued()
        {
            this.duplicatedFlags = null;
            this.duplicatedIds = null;
        }

        /// <summary>
        /// Discards any existing markers and sizes new ones to the current cell count.
        /// </summary>
        public void InitialiserIsDupliqued()
        {
            this.duplicatedFlags = new bool[this.Taille];
            this.duplicatedIds = new int[this.Taille];
        }
        /// <summary>
        /// With markers present, an index outside the row throws; an unmarked cell then reads
        /// (false, 0), while a row without markers reads (false, -1).
        /// </summary>
        public (bool Item1, int Item2) GetIsDupliqued(int index)
        {
            if (this.duplicatedFlags == null)
            {
                return (false, -1);
            }

            return (this.duplicatedFlags[index], this.duplicatedIds[index]);
        }

        /// <summary>
        /// Creates both marker arrays on first use, so a row without markers can be marked cell by
        /// cell.
        /// </summary>
        internal void SetDuplicatedState(int index, (bool, int) state)
        {
            if (this.duplicatedFlags == null)
            {
                this.InitialiserIsDupliqued();
            }
            
            this.duplicatedFlags[index] = state.Item1;
            this.duplicatedIds[index] = state.Item2;
        }
        
        /// <summary>
        /// Ne fait pas de copie!
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Enregistrement> GetDetailsAgregation()
        {
            // A null list is returned as an empty sequence.
            return this.aggregationDetails ?? Enumerable.Empty<Enregistrement>(); 
        }

        public void SetDetailsAgregation(IReadOnlyList<Enregistrement> details)
        {
            this.aggregationDetails = details;
        }
        
        /// <summary>
        /// Unlike GetDetailsAgregation, this returns null when no aggregation details were set.
        /// </summary>
        public IReadOnlyList<Enregistrement> GetDetailsAgregationPourCopy()
        {
            return this.aggregationDetails;
        }

        public object this[int index]
        {
            get
            {
                try
                {
                    return table[index];
                }
                catch (Exception e)
                {
                    // The exception is written to the console, and then the bare throw rethrows it
                    // with its original stack trace.
                    Console.WriteLine(e);
                    throw;
                }
            }
            set => table[index] = value;
        }


        // temporaire pour le debug seulement
        [System.Diagnostics.Conditional("DEBUG")]
        private static void Trace(object valeur)
        {
            
        }
        
        // temporaire pour le debug seulement
        [System.Diagnostics.Conditional("DEBUG")]
        private static void Trace(IEnumerable<object> valeur)
        {
            
        }

        public IEnumerator<object> GetEnumerator()
        {
            // The cast picks the array's generic enumerator. An enumeration already running keeps
            // reading the old array if SetTableau or a removal replaces table.
            return ((IEnumerable<object>) table).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Keeps the first nbGarger cells and their markers, e.g. 5 cells with nbGarger 3 keeps
        /// indices 0..2. A value at or above the length keeps all cells, and 0 or less empties the
        /// row.
        /// </summary>
        public void RetirerDerniereValeurs(int nbGarger)
        {
            this.table = this.table.Take(nbGarger).ToArray();
            this.duplicatedFlags = this.duplicatedFlags?.Take(nbGarger).ToArray();
            this.duplicatedIds = this.duplicatedIds?.Take(nbGarger).ToArray();
        }

        public void RetirerValeurAt(int index)
        {
            // Always builds new arrays; an index outside the row removes nothing.
            this.table = this.table.Where((_, i) => i != index).ToArray();
            this.duplicatedFlags = this.duplicatedFlags?.Where((_, i) => i != index).ToArray();
            this.duplicatedIds = this.duplicatedIds?.Where((_, i) => i != index).ToArray();
        }

        public void SetTableau(object[] nouveauTableau)
        {
            // Only the cells are replaced; the marker arrays are left as they are.
            this.table = nouveauTableau;
        }

        /// <summary>
        /// Same value as Taille.
        /// </summary>
        public int Count => this.table.Length;
        public bool IsObsoletable => this.isObsoletable;
    }
}
