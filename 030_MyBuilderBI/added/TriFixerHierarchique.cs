using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Root of the fixed-sort tree of the rows (isLigne) or the columns of a pivot table: depth 0,
    /// no parent, its NoeudFixer children hold the fixed values.
    /// </summary>
    public sealed class TriFixerHierarchique : INoeudFixer, IReadOnlyNoeudFixerExecution
    {
        private readonly List<NoeudFixer> _Enfants = new List<NoeudFixer>();

        public TriFixerHierarchique(bool isLigne)
        {
            IsLigne = isLigne;
        }

        public bool IsLigne { get; }

        public bool AfficherOccurenceSansValeur { get; set; }

        public List<NoeudFixer> Enfants => _Enfants;

        public int Profondeur => 0;

        public INoeudFixer Parent => null;

        public string Nom => string.Empty;

        public IReadOnlyList<IReadOnlyNoeudFixerExecution> GetEnfants => _Enfants;

        /// <summary>
        /// Every node under the root, each before its children.
        /// </summary>
        public IEnumerable<IReadOnlyNoeudFixerExecution> MiseAPlat()
        {
            return _Enfants.SelectMany(e => e.GetTousLesNoeuds());
        }
    }
}
