/*
 * Placeholder cell for an empty grid position. It gives a row and a column, fixed spans of 1, no
 * report and no text, and flags itself as a ghost so it can be told apart from real blocs.
 */
using VelmeRex.BI.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

namespace Dialogs
{
    internal sealed class GhostCellVM : SelectedEnabledBaseVM, IBlocVM, IBloc, ISelectable, IOuvrable
    {
        private readonly int _ligne;
        private readonly int _colonne;
        private readonly int _ligneSpan;
        private readonly int _colonneSpan;

        /// <summary>
        /// Both spans are set to 1 and never change, so a ghost cell covers exactly one grid slot.
        /// </summary>
        internal GhostCellVM(ISelecteur selecteur, int ligne, int colonne) : base(selecteur)
        {
            _ligne = ligne;
            _colonne = colonne;
            _ligneSpan = 1;
            _colonneSpan = 1;
        }

        public int Ligne { get { return _ligne; } }

        public int Colonne { get { return _colonne; } }

        public int LigneSpan { get { return _ligneSpan; } }

        public int ColonneSpan { get { return _colonneSpan; } }

        public bool IsFantome { get { return true; } }

        public bool HasReport { get { return false; } }

        public bool HasTexte { get { return false; } }

        public bool IsCouperEnCours { get { return false; } }

        private bool _isSelectedMulti;

        public bool IsSelectedMulti
        {
            get { return _isSelectedMulti; }
            // The change notification is raised on every set, even when the value stays the same.
            set
            {
                _isSelectedMulti = value;
                OnPropertyChanged(nameof(IsSelectedMulti));
            }
        }

        /// <summary>
        /// LigneSpan never changes here; the notification only makes bindings read it again.
        /// </summary>
        public void SynchroniserHauteurAvecBlocVM() => OnPropertyChanged(nameof(LigneSpan));

        /// <summary>
        /// A ghost cell holds no report: nothing to let go of or to build again.
        /// </summary>
        public void DetruireReport()
        {
        }

        /// <summary>
        /// Left empty for the same reason as DetruireReport.
        /// </summary>
        public void GetReport()
        {
        }

        /// <summary>
        /// Selects the cell when it is not, deselects it when it is.
        /// </summary>
        internal void SwitchSelection() => IsSelected = !IsSelected;
    }
}
