/*
 * An abstract view-model that wraps one IElementObsolete for display in a grid of analysed items.
 * It keeps the item's grid position and a set of display flags, and each flag setter raises a
 * property-change notification. It exposes commands, built lazily on first access and cached, that
 * do nothing themselves but call callbacks supplied by the owner through the constructor.
 * Subclasses supply the identifier, the name, the obsolete label and whether the obsolete state
 * may be changed.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// IElementObsolete is the base type's bound object, read back through ObjetBinded for
    /// obsolescence and as the argument of the analysis callbacks.
    /// </summary>
    public abstract class ItemAnalyseBaseVM : VueModeleBase<IElementObsolete>
    {
        #region Membres

        /// <summary>
        /// The callback fields are set once in the constructor and never checked for null, so a
        /// null callback only fails with a NullReferenceException when its command or setter first
        /// invokes it.
        /// </summary>
        private readonly Action<IElementObsolete> actionAnalyserImpact;
        private readonly Action<IElementObsolete> actionAnalyserDependances;
        /// <summary>
        /// This callback receives a function that looks up the item by Identifiant, not this
        /// instance, so the owner resolves the item when it chooses to call that function.
        /// </summary>
        private readonly Action<Func<ItemAnalyseBaseVM>> actionModifierObsolete;
        private readonly Action<ItemAnalyseBaseVM> actionSelectionnerDansData;
        /// <summary>
        /// Maps an identifier to an item view-model; its only use here is in ModifierIdentifiant.
        /// </summary>
        private readonly Func<string, ItemAnalyseBaseVM> funcGetItemAnalyseVMParIdentifiant;
        private readonly Action actionModifierLibelleObsolete;
        private readonly Action actionModifierIsCollapsed;
        private readonly Action actionMettreAJourAllExpanders;
        private readonly Action<ItemAnalyseBaseVM> actionAfficherImpactDependancesSuivants;

        /// <summary>
        /// The property names are resolved once from expressions and reused, so a renamed property
        /// keeps its notification name in step.
        /// </summary>
        public static readonly string IdentifiantName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.Identifiant);
        public static readonly string NomName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.Nom);

        /// <summary>
        /// Grid position, set first by the constructor and afterwards only through SetLigne and
        /// SetColonne.
        /// </summary>
        private int ligne;
        private int colonne;
        private readonly bool isItemAnalyse;
        private readonly bool isAfficherImpacts;
        private bool isItemExpanded;
        private static readonly string IsItemExpandedName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsItemExpanded);

        private bool isLiensSuivantsPresents;
        private static readonly string IsLiensSuivantsPresentsName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsLiensSuivantsPresents);

        private bool isAAffiche;
        private static readonly string IsAAfficheName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsAAffiched);

        private static readonly string IsObsoleteName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsObsolete);
        private bool isSurCheminSelection;
        private static readonly string IsSurCheminSelectionName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsSurCheminSelection);

        private bool isSelected;
        private static readonly string IsSelectedName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.IsSelected);

        public static readonly string AnalyserImpactsCommandName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.AnalyserImpactsCommand);
        private ICommand? analyserImpactsCommand;

        public static readonly string AnalyserDependancesCommandName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.AnalyserDependancesCommand);
        private ICommand? analyserDependancesCommand;

        private ICommand? selectionnerItemDansDataCommand;
        internal static readonly string modifierObsoleteCommandName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.ModifierObsoleteCommand);
        private ICommand? modifierObsoleteCommand;

        internal static readonly string afficherImpactDependancesCommandName = ReflexionHelper<ItemAnalyseBaseVM>.GetNomMembreAvecAjout(x => x.AfficherImpactDependancesSuivantsCommand);
        private ICommand? afficherImpactDependancesSuivantsCommand;

        #endregion

        #region Getter/Setter

        public abstract string Identifiant { get; }
        public abstract string Nom { get; }

        internal abstract string GetLibelleObsolete();
        internal abstract bool CanModifierObsolete();

        internal int GetLigne()
        {
            return ligne;
        }

        internal void SetLigne(int valeur)
        {
            ligne = valeur;
        }

        internal int GetColonne()
        {
            return colonne;
        }

        internal void SetColonne(int valeur)
        {
            colonne = valeur;
        }

        public bool IsItemAnalysed => isItemAnalyse;

        public bool IsAfficherImpacts => isAfficherImpacts;

        /// <summary>
        /// The expanded state is two-way: each set notifies and then asks the owner to refresh
        /// every expander.
        /// </summary>
        public bool IsItemExpanded
        {
            get => isItemExpanded;
            set
            {
                isItemExpanded = value;
                OnPropertyChanged(IsItemExpandedName);
                // Runs on every set, even when the value is unchanged, so the owner's refresh must
                // tolerate repeated calls.
                actionMettreAJourAllExpanders.Invoke();
            }
        }

        public bool IsLiensSuivantsPresents
        {
            get => isLiensSuivantsPresents;
            set
            {
                isLiensSuivantsPresents = value;
                OnPropertyChanged(IsLiensSuivantsPresentsName);
            }
        }

        public bool IsAAffiched
        {
            get => isAAffiche;
            set
            {
                isAAffiche = value;
                OnPropertyChanged(IsAAfficheName);
            }
        }

        /// <summary>
        /// Computed from the bound element, with no field of its own, so nothing announces a change
        /// until NotifyObsoleteChanged is called after the element's obsolescence changes.
        /// </summary>
        public bool IsObsolete => ObjetBinded.Obsolescence.IsObsolete;
        /// <summary>
        /// Order matters: the binding is notified first, then the owner updates the obsolete label,
        /// then the collapsed state, so both owner callbacks see the new value.
        /// </summary>
        internal void NotifyObsoleteChanged()
        {
            OnPropertyChanged(IsObsoleteName);
            actionModifierLibelleObsolete.Invoke(); //Pas propre mais raccourcis
            actionModifierIsCollapsed.Invoke();
        }

        public bool IsSurCheminSelection
        {
            get => isSurCheminSelection;
            set
            {
                isSurCheminSelection = value;
                OnPropertyChanged(IsSurCheminSelectionName);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(IsSelectedName);
            }
        }

        /// <summary>
        /// ??= creates the command on the first read only, and every later read returns that same
        /// instance, so bindings keep one stable object.
        /// </summary>
        public ICommand AnalyserImpactsCommand => analyserImpactsCommand ??= new DelegateCommand(ExecuterAnalyserImpacts);

        private void ExecuterAnalyserImpacts()
        {
            // Passes the bound element, not this view-model, so the owner's analysis works on the
            // underlying data.
            actionAnalyserImpact.Invoke(ObjetBinded);
        }

        public ICommand AnalyserDependancesCommand => analyserDependancesCommand ??= new DelegateCommand(ExecuterAnalyserDependances);

        private void ExecuterAnalyserDependances()
        {
            actionAnalyserDependances.Invoke(ObjetBinded);
        }

        public ICommand SelectionnerItemDansDataCommand => selectionnerItemDansDataCommand ??= new DelegateCommand(ExecuterSelectionnerItemDansData);
        private void ExecuterSelectionnerItemDansData()
        {
            // Here the view-model itself is passed, unlike the analysis commands, which pass the
            // bound element.
            actionSelectionnerDansData.Invoke(this);
        }

        /// <summary>
        /// CanModifierObsolete is the second DelegateCommand argument, so each subclass's answer
        /// decides whether this command may run.
        /// </summary>
        public ICommand ModifierObsoleteCommand => modifierObsoleteCommand ??= new DelegateCommand(ExecuterModifierObsolete, CanModifierObsolete);

        private void ExecuterModifierObsolete()
        {
            // The method group is passed, so the owner gets a lookup by the current Identifiant
            // that runs only when the owner calls it.
            actionModifierObsolete.Invoke(ModifierIdentifiant);
        }

        public ICommand AfficherImpactDependancesSuivantsCommand => afficherImpactDependancesSuivantsCommand ??= new DelegateCommand(ExecuterAfficherImpactDependancesSuivants);

        private void ExecuterAfficherImpactDependancesSuivants()
        {
            actionAfficherImpactDependancesSuivants.Invoke(this);
        }

        #endregion

        /// <summary>
        /// The element may be null and goes straight to the base type. Note that
        /// getItemAnalyseVMParIdentifiant comes after modifierLibelleObsolete in the parameter
        /// list, so callers must match this exact order of delegates.
        /// </summary>
        protected ItemAnalyseBaseVM(IElementObsolete? elementObsolete, int ligne, int colonne, bool isItemAnalysed, bool isAfficherImpacts, Action<IElementObsolete> analyserImpacts, Action<IElementObsolete> analyserDependances,
            Action<Func<ItemAnalyseBaseVM>> modifierObsolete, Action<ItemAnalyseBaseVM> selectionnerDansData, Action modifierLibelleObsolete, Func<string, ItemAnalyseBaseVM> getItemAnalyseVMParIdentifiant, Action modifierIsCollapsed,
            Action mettreAJourAllExpanders, Action<ItemAnalyseBaseVM> afficherImpactDependancesSuivants) : base(elementObsolete)
        {
            actionAnalyserImpact = analyserImpacts;
            actionAnalyserDependances = analyserDependances;
            actionModifierObsolete = modifierObsolete;
            actionSelectionnerDansData = selectionnerDansData;
            actionModifierLibelleObsolete = modifierLibelleObsolete;
            // Position goes through the setters, so any later logic added to them also applies to
            // the initial values.
            SetLigne(ligne);
            SetColonne(colonne);
            this.isItemAnalyse = isItemAnalysed;
            this.isAfficherImpacts = isAfficherImpacts;
            funcGetItemAnalyseVMParIdentifiant = getItemAnalyseVMParIdentifiant;
            actionModifierIsCollapsed = modifierIsCollapsed;
            actionMettreAJourAllExpanders = mettreAJourAllExpanders;
            actionAfficherImpactDependancesSuivants = afficherImpactDependancesSuivants;
        }

        /// <summary>
        /// Identifiant is abstract and read on each call, so the lookup uses whatever the subclass
        /// returns at that moment. For example, an item with identifier "X" yields
        /// funcGetItemAnalyseVMParIdentifiant("X").
        /// </summary>
        private ItemAnalyseBaseVM ModifierIdentifiant()
        {
            return funcGetItemAnalyseVMParIdentifiant.Invoke(Identifiant);
        }
    }
}
