using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using System.Collections.Specialized;
using MyCore.FW.Helper;
using System.Linq.Expressions;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// <inheritdoc cref="ITuileVM" />
    /// </summary>
    /// <typeparam name="T">Le type de la tuile</typeparam>
    /// <typeparam name="U">Le type de l'objet sous-jacent dans 'ItemVM'</typeparam>
    public partial class TuileVM<T, U> : ITuileVM 
        where T : VueModeleBase<U>, INom, ICommands
    {
        #region Fields

        private T itemVM;
        /// <summary>
        /// The property names are resolved once per closed generic type and reused for every
        /// notification, so renaming a property only needs the lambda updated.
        /// </summary>
        private static readonly string _ItemVMName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<T>(e => e.ItemVM);
        /// <summary>
        /// La liste contenante cette tuile
        /// </summary>
        private readonly ListeTuileVM<T, U> _liste;
        /// <summary>
        /// Sélecteur des tuiles de la liste
        /// </summary>
        private readonly ISelecteur _selecteur;
        /// <summary>
        /// Indique si la tuile est la seule sélectionnée
        /// </summary>
        private bool _isSelected;
        private static readonly string _IsSelectedName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<bool>(e => e.IsSelected);
        /// <summary>
        /// Indique si la pop-up d'actions est ouverte
        /// </summary>
        private bool _isPopupOpen;
        private static readonly string _IsPopupOpenName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<bool>(e => e.IsPopupOpen);
        /// <summary>
        /// Indique si la tuile doit apparaitre en compacte
        /// </summary>
        private bool _isOuvert;
        private static readonly string _IsOuvertName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<bool>(e => e.IsOuvert);
        /// <summary>
        /// Activer ou désactiver la tuile
        /// </summary>
        private bool _isEnabled;
        private static readonly string _IsEnabledName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<bool>(e => e.IsEnabled);
        /// <summary>
        /// Indique si la tuile est visible
        /// </summary>
        private bool _isVisible;
        protected static readonly string _IsVisibleName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<bool>(e => e.IsVisible);
        /// <summary>
        /// Evènement de changement de valeur d'une propriété
        /// </summary>
        private event PropertyChangedEventHandler _onPropertyChangedEventHandler;
        protected static readonly string _NomName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<string>(e => e.Nom);
        private readonly ObservableCollection<TypedCommandVM> _commands = new ObservableCollection<TypedCommandVM>();
        protected static readonly string _ModifierCommandName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<ICommand>(e => e.ModifierCommand);
        protected static readonly string _SupprimerCommandName = ReflexionHelper<TuileVM<T, U>>.GetNomMembreAvecAjout<ICommand>(e => e.SupprimerCommand);
        #endregion

        #region Constructor

        /// <summary>
        /// Constructeur principale
        /// </summary>
        /// <param name="itemVM">L'item VM</param>
        /// <param name="liste">La liste des tuiles que la tuile appartient</param>
		public TuileVM(T itemVM, ListeTuileVM<T, U> liste)
            : this(liste)
        {
            ItemVM = itemVM;
        }

        /// <summary>
        /// Constructeur standard
        /// </summary>
        /// <param name="liste">La liste contenant cette tuile</param>
        public TuileVM(ListeTuileVM<T, U> liste)
		{
            // Tiles start enabled and visible; these setters notify through ItemVM, which is still
            // null here, so no notification is raised.
            IsEnabled = IsVisible = true;
            // Any change to the tile's own command list re-evaluates the edit and delete commands
            // shown by the view.
            Commands.CollectionChanged += Commands_CollectionChanged;

            // The selector is taken from the list once, so a tile stays bound to the selector of
            // the list it was built with.
            _liste = liste;
            _selecteur = _liste.Selecteur;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Le support de l'item VM
        /// </summary>
        public T ItemVM
        {
            get => itemVM;
            set
            {
                // Only a new reference raises a notification; assigning the same instance again is
                // ignored.
                if (ReferenceEquals(itemVM, value))
                    return;

                itemVM = value;
                OnPropertyChanged(_ItemVMName);
            }
        }

        /// <summary>
        /// Change l'item virtualisé ainsi que les informations l'accompagnant
        /// </summary>
        /// <param name="itemVM">Le nouvel item virtualisé</param>
        public void SetItemVM(T itemVM)
        {
            // The old name is read before ItemVM is replaced; the new item must not be null, since
            // its Nom is read directly.
            bool isOnNomChanged = !Equals(ItemVM?.Nom, itemVM.Nom);
            ItemVM = itemVM;

            if (isOnNomChanged)
                OnNomChanged();

            // The edit and delete commands are read from the item, so they are re-published after
            // every swap even if the name did not change.
            OnPropertyChanged(_ModifierCommandName);
            OnPropertyChanged(_SupprimerCommandName);
        }

        #endregion
    }

    /// <summary>
    /// Classe utilisée par les listes de tuiles pour actualiser les commandes visibles
    /// </summary>
    public partial class TuileVM<T, U>
    {
        #region Evènements

        /// <summary>
        /// Méthode qui actualise les commandes visibles
        /// </summary>
        public void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(_ModifierCommandName);
            OnPropertyChanged(_SupprimerCommandName);
        }
        #endregion
    }

    /// <summary>
    /// Accesseurs de propriétés de l'implémentation de 'ITuileVM'
    /// </summary>
    public partial class TuileVM<T, U>
    {
        /// <summary>
        /// L'indicateur de la dernière tuile VM.
        /// </summary>
        public bool IsTuileAjout => ItemVM == null;

        /// <summary>
        /// Indique si la tuile est sélectionnée ou non
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // A tile with no item is the add tile and can never be selected, so a true request
                // is coerced to false before comparing, and an unchanged state returns early
                // without touching the selector.
                if (_isSelected == (IsTuileAjout ? false : value))
                    return;

                _isSelected = IsTuileAjout ? false : value;

                // The selector is updated before the pop-up and notifications so that handlers
                // reacting to IsSelected already see the shared selection in its new state.
                if (_isSelected)
                    _selecteur.AjouterSelection(this);
                else
                    _selecteur.RetirerSelection(this);
                
                // The pop-up follows the selection: selecting opens it and deselecting closes it.
                IsPopupOpen = _isSelected;
                OnPropertyChanged(_IsSelectedName);
                
                (ItemVM as VueModeleBase<U>)?.OnPropertyChanged(_IsSelectedName);
            }
        }

        /// <summary>
        /// Ouvre ou ferme la pop-up des actions
        /// </summary>
        public bool IsPopupOpen 
        {
            get => _isPopupOpen;
            set
            {
                // The pop-up can never be open on the add tile, whatever value is assigned.
                _isPopupOpen = value && ItemVM != null;
                OnPropertyChanged(_IsPopupOpenName);
            }
        }
        /// <summary>
        /// <inheritdoc cref="ITuileVM.IsOuvert"/>
        /// </summary>
        public bool IsOuvert
        {
            get => _isOuvert;
            set
            {
                // The change is notified on the item view model rather than on the tile, so
                // bindings must target the item; on the add tile nothing is raised.
                _isOuvert = value;
                (ItemVM as VueModeleBase<U>)?.OnPropertyChanged(_IsOuvertName);
            }
        }

        /// <summary>
        /// Indique si la tuile est activée
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                (ItemVM as VueModeleBase<U>)?.OnPropertyChanged(_IsEnabledName);
            }
        }
        /// <summary>
        /// Indique si la tuile est visible ou non
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                (ItemVM as VueModeleBase<U>)?.OnPropertyChanged(_IsVisibleName);
            }
        }
    }

    /// <summary>
    /// Méthodes d'assistance pour réaliser le changement de valeurs des propriétés et actualiser la vue
    /// </summary>
    public partial class TuileVM<T, U>
    {
        /// <summary>
        /// Evènement de changement de valeur d'une propriété
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _onPropertyChangedEventHandler += value;
            remove => _onPropertyChangedEventHandler -= value;
        }

        /// <summary>
        /// Méthode d'assistance pour indiquer à la vue un changement d'une propriété
        /// </summary>
        /// <param name="propertyName">Nom de la propriété modifiée</param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The handler is read once, so a subscriber removed during the call does not cause a
            // null invocation.
            _onPropertyChangedEventHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Méthode d'assistance pour indiquer à la vue que la propriété du nom a été modifié.
        /// (a utilisé lors de la modification du nom de l'item)
        /// </summary>
        public void OnNomChanged()
        {
            OnPropertyChanged(_NomName);
        }
    }

    /// <summary>
    /// Implémentation de la propriété 'Nom' uniforme pour personnaliser le tri par ordre alphabétique
    /// </summary>
    public partial class TuileVM<T, U> : INom
    {
        /// <summary>
        /// Le nom de la tuile qui correspond potentiellement au nom de l'élément virtualisé
        /// </summary>
        public string Nom => ItemVM?.Nom ?? _liste.LibelleAjouter;
    }

    /// <summary>
    /// Implémentation de l'interface ICommand
    /// </summary>
    public partial class TuileVM<T, U> : ICommands
    {
        /// <summary>
        /// Liste des commandes associées à la tuile
        /// </summary>
        public ObservableCollection<TypedCommandVM> Commands => _commands;
        /// <summary>
        /// Commande pour modifier la tuile
        /// </summary>
        public ICommand ModifierCommand => (ItemVM as ICommands)?.Commands.FirstOrDefault(e => e.TypeCommand == EnumTypeCommand.Modification)?.Command;

        /// <summary>
        /// Commande pour supprimer une tuile
        /// </summary>
        public ICommand SupprimerCommand => (ItemVM as ICommands)?.Commands.FirstOrDefault(e => e.TypeCommand == EnumTypeCommand.Suppression)?.Command;
    }
}
