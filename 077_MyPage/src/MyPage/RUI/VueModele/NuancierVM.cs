/*
 * Presents a palette as a colour picker bound to one CouleurNuancier. The constructor wraps each
 * palette colour in a CouleurNuancierVM, groups them by colour type and then by identifier, and
 * finds the entry matching the bound colour. Setting SelectedCouleurNuancier goes through a
 * ChangerPropriete action. That action is recorded in the undo manager when one was given and run
 * directly otherwise. Applying it copies the chosen identifier and opacity into the bound colour
 * and then calls the optional callback. Libelle comes from the optional function and is
 * re-notified through MettreAJourLibelle.
 */
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

namespace MyPage.RUI.VueModele
{
    public sealed class NuancierVM : SelectedBaseVM<CouleurNuancier>
    {
        #region Field

        /// <summary>
        /// Property name handed to the undoable action, set only by the second constructor.
        /// </summary>
        private readonly string _namePropeties;
        private readonly UndoRedoManager _undoRedoManager;
        private readonly Action _action;
        /// <summary>
        /// Builds Libelle. The second constructor passes none, so Libelle is an empty string for
        /// instances built that way.
        /// </summary>
        private readonly Func<NuancierVM, string> _function;


        /// <summary>
        /// Three levels: colour type, then identifier, then the colours that share that identifier.
        /// </summary>
        private readonly MyObservableCollectionSimple<List<List<CouleurNuancierVM>>> _couleursNuancier;

        private CouleurNuancierVM _uneCouleurNuancierVM;
        #endregion
        #region Contructor
        internal NuancierVM(CouleurNuancier uneCouleurNuancier, NuancierBase unNuancier, ISelecteur selecteurBase = null, Action action = null, Func<NuancierVM, string> function = null) : base(uneCouleurNuancier, selecteurBase)
        {
            _action = action;
            _function = function;

            // Normalises the bound colour's identifier through the palette before matching, which
            // changes the model object itself.
            uneCouleurNuancier.Identifiant = unNuancier.GetIdentifiantCouleurSafe(uneCouleurNuancier.Identifiant);

            // On crée la liste des couleurs
            List<CouleurNuancierVM> couleursNuancier = new List<CouleurNuancierVM>();
            foreach (CouleurNuancier couleurNuancier in unNuancier.GetCouleursNuanciers())
            {
                couleursNuancier.Add(new CouleurNuancierVM(couleurNuancier, unNuancier));
            }

            _couleursNuancier = new MyObservableCollectionSimple<List<List<CouleurNuancierVM>>>(GrouperCouleurs(couleursNuancier));

            #region Recuperer la couleur selectionné
            List<CouleurNuancierVM> lstCouleursNuancierVM = _couleursNuancier.SelectMany(x => x).SelectMany(x => x).ToList();

            // First looks for the palette entry whose object is == to the bound colour. Failing
            // that, it takes the first non-nuanced entry with the same identifier. If neither
            // exists, the selection stays null.
            CouleurNuancierVM selectedCouleur = lstCouleursNuancierVM.FirstOrDefault(x => ObjetBinded == x.ObjetBinded);

            if (selectedCouleur == null)
            {
                selectedCouleur = lstCouleursNuancierVM.FirstOrDefault(x => ObjetBinded.Identifiant == x.ObjetBinded.Identifiant && x.ObjetBinded.IsNuanced == false);
            }

            _uneCouleurNuancierVM = selectedCouleur;
            #endregion
        }

        internal NuancierVM(CouleurNuancier uneCouleurNuancier, NuancierBase unNuancier, string namePropeties, UndoRedoManager undoRedoManager, ISelecteur selecteurBase = null, Action action = null) : this(uneCouleurNuancier, unNuancier, selecteurBase, action)
        {
            _namePropeties = namePropeties;
            _undoRedoManager = undoRedoManager;
        }
        #endregion
        #region PropriétéBindé
        public MyObservableCollectionSimple<List<List<CouleurNuancierVM>>> CouleursNuancier => _couleursNuancier;

        public CouleurNuancierVM SelectedCouleurNuancier
        {
            get => _uneCouleurNuancierVM;
            set
            {
                // Null, or a colour equal to the current bound one, is ignored, so picking the
                // same colour again adds no undo step.
                if (value == null || ObjetBinded.Equals(value.ObjetBinded))
                {
                    return;
                }

                // Initialise l'action annulable
                ChangerPropriete<NuancierVM, CouleurNuancierVM> action = new ChangerPropriete<NuancierVM, CouleurNuancierVM>(this, new Action<NuancierVM, CouleurNuancierVM>(SelectedCouleurNuancierChanger),
                _uneCouleurNuancierVM, value, _namePropeties);

                // Ajoute au UndoRedoManager si actif
                if (IsUndoActive())
                {
                    _undoRedoManager?.AjouterEtDo(action);
                }
                else
                {
                    // Without an undo manager, the action is run through UndoRedoManager.Do and is
                    // not recorded.
                    UndoRedoManager.Do(action);
                }
            }
        }
        #region Static
        private static readonly string UneCouleurNuancierVMName = ReflexionHelper<NuancierVM>.GetNomMembreAvecAjout(e => e.SelectedCouleurNuancier);
        private static readonly string SelecteurOuvertName = ReflexionHelper<NuancierVM>.GetNomMembreAvecAjout(e => e.IsSelecteurOuvert);

        #endregion

        private bool _isIsSelecteurOuvert;
        public bool IsSelecteurOuvert
        {
            get => _isIsSelecteurOuvert;
            set
            {
                // Raises the change on every set, even when the value is unchanged.
                _isIsSelecteurOuvert = value;
                OnPropertyChanged(SelecteurOuvertName);
            }
        }
        #endregion
        #region Méthodes
        private bool IsUndoActive() => _undoRedoManager != null;

        private IEnumerable<List<List<CouleurNuancierVM>>> GrouperCouleurs(List<CouleurNuancierVM> couleurs)
        {
            // Colours are sorted by Ordre descending before grouping, and GroupBy keeps
            // first-appearance order, so the groups and the colours inside them follow that order.
            // Example: Ordre 3, 1, 2 with identifiers A, B, A sorts to 3A, 2A, 1B, giving A[3,2]
            // then B[1] within their types.
            List<List<IGrouping<IdentifiantCouleur, CouleurNuancierVM>>> groupesParType = couleurs
                .OrderByDescending(x => x.Ordre)
                .GroupBy(x => x.Identifiant)
                .GroupBy(x => x.Key.TypeCouleur)
                .ToList()
                .Select(x => x.ToList())
                .ToList();

            // Copies the groupings into plain nested lists so the bound collection holds concrete
            // lists.
            List<List<List<CouleurNuancierVM>>> resultat = new List<List<List<CouleurNuancierVM>>>();
            foreach (List<IGrouping<IdentifiantCouleur, CouleurNuancierVM>> groupesIdentifiant in groupesParType)
            {
                List<List<CouleurNuancierVM>> listeType = new List<List<CouleurNuancierVM>>();
                foreach (IGrouping<IdentifiantCouleur, CouleurNuancierVM> groupe in groupesIdentifiant)
                {
                    List<CouleurNuancierVM> listeIdentifiant = new List<CouleurNuancierVM>();
                    foreach (CouleurNuancierVM couleur in groupe)
                    {
                        listeIdentifiant.Add(couleur);
                    }
                    listeType.Add(listeIdentifiant);
                }
                resultat.Add(listeType);
            }

            return resultat;
        }

        public void MettreAJourLibelle()
        {
            // Libelle is worked out on each read, so it raises no change by itself. Callers use
            // this method when its inputs change.
            OnPropertyChanged(nameof(Libelle));
        }

        private void SelectedCouleurNuancierChanger(NuancierVM vm, CouleurNuancierVM valeur)
        {
            // A null value, such as a previous selection that stayed null after construction,
            // leaves everything unchanged.
            if (valeur == null)
            {
                return;
            }

            // The bound colour object is kept, and only its identifier and opacity take the chosen
            // entry's values.
            vm._uneCouleurNuancierVM = valeur;

            vm.ObjetBinded.Identifiant = valeur.Identifiant;
            vm.ObjetBinded.Opacite = valeur.Opacite;

            OnPropertyChanged(UneCouleurNuancierVMName);

            // The callback runs after the notification, when the bound colour already holds the
            // new values.
            _action?.Invoke();
        }
        #endregion

        #region Override

        public string Libelle => _function?.Invoke(this) ?? string.Empty;

        #endregion
    }
}
