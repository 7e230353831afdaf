/*
 * Two parallel base classes for items a user can select, open, enable and hide: one is a plain
 * view model, the other is bound to an object of type T. Each flag lives in a private field whose
 * setter raises a property-change notification under a name computed once from the property
 * expression. Setting IsSelected also adds the item to, or removes it from, an optional selector.
 * The two classes differ in which setters skip unchanged values and in whether the selector is
 * called before or after the notification.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Classe contenant les methodes pour un element que l'on veut selectionner visuellement
    /// </summary>
    public abstract class SelectedBaseVM : VueModeleBase, ISelectable, IOuvrable
    {
        /// <summary>
        /// Optional and fixed at construction. When it is null, a selection change only updates the
        /// flag and raises the notification.
        /// </summary>
        private readonly ISelecteur? selector;

        protected SelectedBaseVM(ISelecteur? selecteur)
        {
            selector = selecteur;
        }

        private bool selected;
        /// <summary>
        /// Si l'item est selectionné
        /// </summary>
        public bool IsSelected
        {
            get { return selected; }
            set
            {
                // An unchanged value returns without notifying or calling the selector, so setting
                // true twice calls AjouterSelection once.
                if (selected != value)
                {
                    selected = value;
                    // The notification comes before the selector call, the reverse of the generic
                    // class below.
                    OnPropertyChanged(IsSelectedName);

                    if (selector is not null)
                    {
                        if (selected is true)
                            selector.AjouterSelection(this);
                        else
                            selector.RetirerSelection(this);
                    }
                }
            }
        }

        private bool open;
        /// <summary>
        /// Si l'item est ouvert, les items enfants son visibles
        /// </summary>
        public bool IsOuvert
        {
            get { return open; }
            // Unlike IsSelected, this setter and the two after it notify on every assignment, even
            // when the value is unchanged.
            set
            {
                open = value;
                OnPropertyChanged(isOuvertName);
            }
        }

        private bool enabled = true;
        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                OnPropertyChanged(isEnabledName);
            }
        }

        private bool visible = true;
        /// <summary>
        /// Si l'item est visible dans l'arbre
        /// </summary>
        public bool IsVisible
        {
            get { return visible; }
            set
            {
                visible = value;
                OnPropertyChanged(isVisibleName);
            }
        }

        /// <summary>
        /// Public, so outside code can compare a notification's property name against it; the other
        /// names stay private.
        /// </summary>
        public static readonly string IsSelectedName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM>.GetNomMembreAvecAjout(s => s.IsSelected);
        private static readonly string isOuvertName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM>.GetNomMembreAvecAjout(s => s.IsOuvert);
        private static readonly string isEnabledName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM>.GetNomMembreAvecAjout(s => s.IsEnabled);
        private static readonly string isVisibleName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM>.GetNomMembreAvecAjout(s => s.IsVisible);
    }

    /// <summary>
    /// Classe contenant les methodes pour un element que l'on veut selectionner visuellement
    /// </summary>
    public abstract class SelectedBaseVM<T> : VueModeleBase<T>, ISelectable, IOuvrable
    {
        /// <summary>
        /// A public field, unlike the readonly selector above, so it can be replaced or cleared
        /// after construction. Later selection changes go to whichever selector it holds at that
        /// time.
        /// </summary>
        public ISelecteur? Selecteur;

        protected SelectedBaseVM(T objetbinded, ISelecteur? selecteur) : base(objetbinded)
        {
            Selecteur = selecteur;
        }

        private bool selected2;
        /// <summary>
        /// Si l'item est selectionné
        /// </summary>
        public virtual bool IsSelected
        {
            get { return selected2; }
            set
            {
                // There is no equality check here: every assignment, even one repeating the
                // current value, calls AjouterSelection or RetirerSelection, so setting true twice
                // calls AjouterSelection twice.
                selected2 = value;
                if (Selecteur is not null)
                {
                    if (selected2)
                        Selecteur.AjouterSelection(this);
                    else
                        Selecteur.RetirerSelection(this);
                }
                // The notification comes after the selector call, the reverse of the non-generic
                // class.
                OnPropertyChanged(IsSelectedName);
            }
        }

        private bool open2;
        /// <summary>
        /// Si l'item est ouvert, les items enfants son visibles
        /// </summary>
        public virtual bool IsOuvert
        {
            get { return open2; }
            set
            {
                open2 = value; 
                OnPropertyChanged(isOuvertName2);
            }
        }

        /// <summary>
        /// Active/desactive un element
        /// </summary>
        private bool enabled2 = true;
        public virtual bool IsEnabled
        {
            get
            {
                return enabled2;
            }
            set
            {
                // Among the generic setters, only this one skips unchanged values; IsOuvert,
                // IsVisible and IsPublic notify on every assignment.
                if (enabled2 == value)
                    return;
                enabled2 = value;
                OnPropertyChanged(isEnabledName2);
            }
        }

        /// <summary>
        /// Indique si l'item est affiché du modele et de l'editeur (true) ou non (false)
        /// </summary>
        private bool visible2 = true;
        /// <summary>
        /// Virtual like the other members here. A subclass that overrides it can raise the
        /// protected _IsVisibleName.
        /// </summary>
        public virtual bool IsVisible
        {
            get { return visible2; }
            set
            {
                visible2 = value; 
                OnPropertyChanged(_IsVisibleName);
            }
        }

        private bool publicFlag = true;
        /// <summary>
        /// Has no counterpart in the non-generic class; it starts true.
        /// </summary>
        public virtual bool IsPublic
        {
            get { return publicFlag; }
            set 
            { 
                publicFlag = value; 
                OnPropertyChanged(isPublicName);
            }
        }

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T gets its own copy
        /// of these names, computed from SelectedBaseVM&lt;T&gt;.
        /// </summary>
        public static readonly string IsSelectedName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM<T>>.GetNomMembreAvecAjout(s => s.IsSelected);
        private static readonly string isOuvertName2 = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM<T>>.GetNomMembreAvecAjout(s => s.IsOuvert);
        private static readonly string isEnabledName2 = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM<T>>.GetNomMembreAvecAjout(s => s.IsEnabled);
        protected static readonly string _IsVisibleName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM<T>>.GetNomMembreAvecAjout(s => s.IsVisible);
        private static readonly string isPublicName = MyCore.FW.Helper.ReflexionHelper<SelectedBaseVM<T>>.GetNomMembreAvecAjout(s => s.IsPublic);
    }
}
