/*
 * Edits a map's color scale: an ordered list of color thresholds, each with its own color and
 * threshold value, kept in _seuilsCouleurs, with each threshold's rule mirrored in Regles. Setters
 * cascade: changing the count, auto mode, percent mode or gradient mode pushes the flag to every
 * threshold and then reruns the generation helpers. One selector tracks the threshold being
 * edited, and the selected value and its allowed bounds are read and written through it.
 * Modifications are recorded for undo through CouleursCarteUndoRedo, while creation cannot be
 * undone.
 */
using Dialogs;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using MyCore.FW.Helper;
using MyKernel.BI.BI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ColorScaleViewModel : ProprieteVueModeleDCBase
{
    private readonly ChampReportCenter _champCoroplethe;
    private readonly ChampReportCenter _champMarqueur;
    private readonly ThemeDashboard _themeDashboard;
    /// <summary>
    /// Holds at most one selected threshold; every selection-based property below reads it through
    /// GetSeuilCouleurSelectionne.
    /// </summary>
    private readonly SelecteurUnique<ColorThreshold> _selecteurUnique;
    private NuancierCarte? _allNuancier;
    private readonly MyObservableCollectionSimple<ColorThreshold> _seuilsCouleurs;
    private bool _isDegraded;
    /// <summary>
    /// Property names are resolved once and passed to OnPropertyChanged, so renaming a property
    /// keeps its notifications in step.
    /// </summary>
    private static readonly string _isCouleurDegradedNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsCouleurDegraded);
    public bool IsChampChoropletheExiste => _champCoroplethe != null;
    public MyObservableCollectionSimple<ColorThreshold> SeuilsCouleurs => _seuilsCouleurs;

    public bool IsCouleurDegraded
    {
        get => _isDegraded;
        // There is no equality check, so every assignment, even an unchanged one, pushes the flag
        // to all thresholds and regenerates the gradient.
        set
        {
            _isDegraded = value;
            OnPropertyChanged(_isCouleurDegradedNom);
            _seuilsCouleurs.ForEach(x => x.IsDegraded = _isDegraded);
            GenererLesSeuilsDegrades();
        }
    }
    private NuancierVM _couleurPrincipale;
    private static readonly string _couleurPrincipaleNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.CouleurPrincipale);

    public NuancierVM CouleurPrincipale
    {
        get => _couleurPrincipale;
        set
        {
            _couleurPrincipale = value;
            OnPropertyChanged(_couleurPrincipaleNom);
        }
    }
    private bool _isCouleurPourMax;
    private static readonly string _isCouleurPourMaxNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsCouleurPourMax);

    public bool IsCouleurPourMax
    {
        get => _isCouleurPourMax;
        set
        {
            // The early return matters: toggling twice would otherwise reverse the colors twice.
            if (_isCouleurPourMax == value)
            {
                return;
            }
            _isCouleurPourMax = value;
            OnPropertyChanged(_isCouleurPourMaxNom);
            // The selection is cleared even when there are fewer than two thresholds and nothing
            // is reversed.
            _selecteurUnique.Deselectionner();
            if (_seuilsCouleurs.Count < 2)
            {
                return;
            }

            // Only the colors move and the threshold values stay in place, so with colors A, B, C
            // the thresholds end up holding C, B, A.
            var nuancierCarte = _seuilsCouleurs.Select(x => x.NuancierVM).ToArray();
            Array.Reverse(nuancierCarte);
            //Inverse le nuancier avec les couleurs.
            for (int i = 0; i < _seuilsCouleurs.Count; i++)
            {
                _seuilsCouleurs[i].NuancierVM = nuancierCarte[i];
            }
        }
    }
    private double _largeurTotale;

    public double LargeurTotale
    {
        get => _largeurTotale;
        // This raises no change notification of its own and only lets each threshold recompute
        // against the new width.
        set
        {
            _largeurTotale = value;
            _seuilsCouleurs.ForEach(x => x.OnLargeurTotaleChanged());
        }
    }
    private bool _isSeuilAuto;
    private static readonly string _isSeuilsAutoNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsSeuilAuto);

    public bool IsSeuilAuto
    {
        get => _isSeuilAuto;
        set
        {
            _isSeuilAuto = value;
            // Auto mode also switches percent mode, whose setter clears the selection and
            // refreshes the selected-value properties.
            IsSeuilPourcent = value;
            OnPropertyChanged(_isSeuilsAutoNom);
            // IsSeuilModifiable depends on auto mode, so bindings on it are told to re-read.
            OnPropertyChanged(_isSeuilModifiablesNom);
            _seuilsCouleurs.ForEach(x => x.IsSeuilAuto = _isSeuilAuto);
            GenererLesSeuilsAutomatiques();
        }
    }
    private int _nombreCouleurs;
    private static readonly string _nombreSeuilsNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.NombreCouleurs);

    public int NombreCouleurs
    {
        get => _nombreCouleurs;
        set
        {
            if (_nombreCouleurs == value)
            {
                return;
            }

            // Worked example: going from 5 to 3 gives -2, which removes the last two thresholds,
            // while going from 3 to 5 gives +2, which adds two.
            var changement = value - _nombreCouleurs;
            // Values above 16 are ignored, and neither the field nor the thresholds change.
            if (value > 16)
            {
                return;
            }
            _nombreCouleurs = value;
            OnPropertyChanged(_nombreSeuilsNom);
            #region Rajout de Couleur Croissante
            if (changement > 0)
            {
                for (int i = 0; i < changement; ++i)
                {
                    // Each new threshold starts at 1 in percent mode and with no value otherwise,
                    // and its color is built from Cloner applied to the main color's bound object.
                    ColorThreshold seuilCouleurVM = new(this, _selecteurUnique)
                    {
                        Seuil = _isSeuilPourcent ? 1 : null,
                        NuancierVM = new NuancierVM(MyKernel.BI.BI.Helper.Cloneur.Cloner(_couleurPrincipale.ObjetBinded), _allNuancier!, null!, null!, null!),
                    };
                    _seuilsCouleurs.Add(seuilCouleurVM);
                    Regles.Add(seuilCouleurVM.RegleSeuil);
                }
            }
            #endregion
            #region retrait de couleur
            else
            {
                // Reverse then Take picks the thresholds from the end of the list, so the first
                // ones are kept.
                List<ColorThreshold>? seuilCouleurVMs = _seuilsCouleurs.Reverse().Take(-changement).ToList();
                // Removed thresholds get the standard color before they leave the collection, and
                // their rules are taken out of Regles as well.
                seuilCouleurVMs.ForEach(x => x.Couleur = (Nuancier.NuancierRefStandard));
                _seuilsCouleurs.RemoveRange(seuilCouleurVMs);
                foreach (var item in seuilCouleurVMs)
                {
                    Regles.Remove(item.RegleSeuil);
                }
            }
            #endregion
            #region modifier la couleur, selon si  on rajoute ou retire une couleur.
            // In manual mode each existing threshold re-fits its own value after the count change.
            if (!IsSeuilAuto)
            {
                _seuilsCouleurs.ForEach(x => x.AjusterSeuil());
            }

            GenererLesSeuilsAutomatiques();
            GenererLesSeuilsDegrades();
            // Only modifiable thresholds get the shared selector, so the others cannot be picked
            // for editing.
            _seuilsCouleurs.ForEach(x => x.NuancierVM.Selecteur = x.IsSeuilModifiable ? _selecteurUnique : null!);
            #endregion
        }
    }
    private bool _isSeuilPourcent;
    private static readonly string _isSeuilPourcentNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsSeuilPourcent);

    public bool IsSeuilPourcent
    {
        get => _isSeuilPourcent;
        set
        {
            _isSeuilPourcent = value;
            OnPropertyChanged(_isSeuilPourcentNom);
            _seuilsCouleurs.ForEach(x => x.IsSeuilPourcent = _isSeuilPourcent);
            _selecteurUnique.Deselectionner();
            RafraichirSeuilSelectionne();
        }
    }
    private static readonly string _valeurSelectedSeuilPourcentNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.ValeurSelectedSeuilPourcent);

    public double ValeurSelectedSeuilPourcent
    {
        // The getter falls back to 0 when nothing is selected.
        get => GetSeuilCouleurSelectionne()?.SeuilPourcent ?? 0;
        set
        {
            if (GetSeuilCouleurSelectionne() != null)
            {
                // The incoming value is a percentage and is stored as a fraction, so 40 becomes
                // 0.4.
                GetSeuilCouleurSelectionne()!.Seuil = value / 100;
                int index = _seuilsCouleurs.IndexOf(GetSeuilCouleurSelectionne()!);
                // The last threshold has no successor, so nothing is rebalanced when it is edited.
                if (index < _seuilsCouleurs.Count - 1)
                {
                    var autreSeuil = _seuilsCouleurs.ElementAt(index + 1);
                    // The next threshold absorbs the difference so relative shares still sum to 1.
                    // For example, if the other shares sum to 0.7, it gets 0.3. Aggregate has no
                    // seed, but this branch is reached only with at least two thresholds, so the
                    // sequence is never empty.
                    autreSeuil.SeuilRelatif = 1 - _seuilsCouleurs.Sauf(autreSeuil).Select(x => x.SeuilRelatif).Aggregate((x, y) => x + y);
                }
            }
            RafraichirSeuilSelectionne();
        }
    }
    private static readonly string _minValeurSelectedSeuilPourcentNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.MinValeurSelectedSeuilPourcent);

    public double MinValeurSelectedSeuilPourcent
    {
        get
        {
            if (GetSeuilCouleurSelectionne() == null)
            {
                return 0;
            }
            int index = _seuilsCouleurs.IndexOf(GetSeuilCouleurSelectionne()!);
            if (index == 0)
            {
                return 1;
            }
            // The allowed range sits strictly between the neighbours. With neighbours at 20 and 60
            // the range is 21 to 59, the first threshold's minimum is 1 and the last one's maximum
            // is 100.
            return _seuilsCouleurs.ElementAt(index - 1).SeuilPourcent + 1;
        }
    }
    private static readonly string _maxValeurSelectedSeuilPourcentNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.MaxValeurSelectedSeuilPourcent);

    public double MaxValeurSelectedSeuilPourcent
    {
        get
        {
            if (GetSeuilCouleurSelectionne() == null)
            {
                return 100;
            }
            int index = _seuilsCouleurs.IndexOf(GetSeuilCouleurSelectionne()!);
            if (index == _seuilsCouleurs.Count - 1)
            {
                return 100;
            }
            return _seuilsCouleurs.ElementAt(index + 1).SeuilPourcent - 1;
        }
    }
    private static readonly string _isSeuilModifiablesNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsSeuilModifiable);

    /// <summary>
    /// This is false in auto mode, with no selection, and for the last threshold.
    /// </summary>
    public bool IsSeuilModifiable => !IsSeuilAuto && GetSeuilCouleurSelectionne() != null && _seuilsCouleurs.IndexOf(GetSeuilCouleurSelectionne()!) < _seuilsCouleurs.Count - 1;
    public bool IsChampMarqueurExiste => _champMarqueur != null;
    private bool _isBulle;
    private static readonly string _isBulleNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.IsBulle);

    public bool IsBulle
    {
        get => _isBulle;
        set
        {
            _isBulle = value;
            OnPropertyChanged(_isBulleNom);
        }
    }
    private NuancierVM _couleurMarqueur;
    private static readonly string _couleurMarqueurNom = ReflexionHelper<ColorScaleViewModel>.GetNomMembreAvecAjout(x => x.CouleurMarqueur);

    public NuancierVM CouleurMarqueur
    {
        get => _couleurMarqueur;
        set
        {
            _couleurMarqueur = value;
            OnPropertyChanged(_couleurMarqueurNom);
        }
    }

    internal ColorScaleViewModel(ChampReportCenter champCoroplethe, ChampReportCenter champMarqueur, ThemeDashboard theme,
                                       UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        _champCoroplethe = champCoroplethe;
        _champMarqueur = champMarqueur;
        _themeDashboard = theme;
        // The selection handler is attached and the collection created before
        // InitialiserSeuilsCouleurs runs, since initialisation fills _seuilsCouleurs.
        _selecteurUnique = new SelecteurUnique<ColorThreshold>(string.Empty);
        _selecteurUnique.SelectionChanged += SelecteurUniqueSeuilCouleur_SelectionChanged;
        _seuilsCouleurs = [];
        InitialiserSeuilsCouleurs(champCoroplethe, champMarqueur);
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creating this view model cannot be undone, so only modifications are recorded.
        throw new NotSupportedException();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new CouleursCarteUndoRedo(this, _champCoroplethe, _champMarqueur);
    }
}
