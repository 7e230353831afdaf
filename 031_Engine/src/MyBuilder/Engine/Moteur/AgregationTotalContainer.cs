/*
 * Pairs a requested total with the row and column depths it applies to, plus one mutable flag. The
 * total and both depths are fixed at construction and exposed read-only, while the flag is read
 * through IsDemanded and written through SetDemanded.
 */
using MyBuilder.Engine.Interface;
using System.Diagnostics;

namespace MyBuilder.Engine.Moteur
{
    [DebuggerDisplay("ProfondeurLigne = {ProfondeurLigne}, ProfondeurColonne = {ProfondeurColonne}")]
    public sealed class AgregationTotalContainer
    {
        private readonly IReadOnlyTotal _totalDemanded;
        private readonly int _profondeurLigne;
        private readonly int _profondeurColonne;
        private bool _isRowsHasFinished;

        internal AgregationTotalContainer(int profondeurLigne, int profondeurColonne, IReadOnlyTotal totalDemanded)
        {
            // The flag is set explicitly, so a new container reports IsDemanded() as false until
            // SetDemanded(true) is called.
            SetDemanded(false);
            _totalDemanded = totalDemanded;
            _profondeurLigne = profondeurLigne;
            _profondeurColonne = profondeurColonne;
        }

        internal bool IsDemanded()
        {
            return _isRowsHasFinished;
        }

        internal void SetDemanded(bool value)
        {
            _isRowsHasFinished = value;
        }

        public IReadOnlyTotal TotalDemanded
        {
            get { return _totalDemanded; }
        }

        public int ProfondeurLigne
        {
            get { return _profondeurLigne; }
        }

        public int ProfondeurColonne
        {
            get { return _profondeurColonne; }
        }
    }
}
