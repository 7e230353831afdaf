/*
 * Tree node view model holding a value of type T, its child nodes in an observable collection and
 * a read-only link to its parent. Roots come from the first constructor and children from the
 * second, which sets the parent link. A rename stages text in NomEnCoursRenommage, and the command
 * copies it into Valeur. Property names for change notifications are computed once per closed
 * generic type.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public sealed class CommonArbreDC<T> : SelectedBaseVM<T>
    {
        /// <summary>
        /// Root constructor: the parent stays null, so GetDepth returns 0.
        /// </summary>
        internal CommonArbreDC(T c, ISelecteur e)
            : base(c, e)
        {
            Valeur = c;
            _valeurs = new ObservableCollection<CommonArbreDC<T>>();
        }

        /// <summary>
        /// The chained constructor runs first, so Valeur and the child collection exist before the
        /// parent is set; this node is not added to the parent's Valeurs here.
        /// </summary>
        internal CommonArbreDC(CommonArbreDC<T> c, T e, ISelecteur n)
            : this(e, n)
        {
            _parent = c;
        }

        private readonly CommonArbreDC<T> _parent;

        private T _valeur;
        /// <summary>
        /// The setter raises the notification even when the new value equals the old one.
        /// </summary>
        private static readonly string MembreValeur = ReflexionHelper<CommonArbreDC<T>>.GetNomMembreAvecAjout(c => c.Valeur);
        public T Valeur
        {
            get => _valeur;
            set
            {
                _valeur = value;
                OnPropertyChanged(MembreValeur);
            }
        }

        private readonly ObservableCollection<CommonArbreDC<T>> _valeurs;
        public ObservableCollection<CommonArbreDC<T>> Valeurs => _valeurs;

        private bool _isInEdition;
        private static readonly string MembreIsInEdition = ReflexionHelper<CommonArbreDC<T>>.GetNomMembreAvecAjout(c => c.IsInEdition);
        public bool IsInEdition
        {
            get => _isInEdition;
            set
            {
                _isInEdition = value;
                OnPropertyChanged(MembreIsInEdition);
            }
        }

        private T _nomEnCoursRenommage;
        private static readonly string MembreNomEnCoursRenommage = ReflexionHelper<CommonArbreDC<T>>.GetNomMembreAvecAjout(c => c.NomEnCoursRenommage);
        public T NomEnCoursRenommage
        {
            get => _nomEnCoursRenommage;
            set
            {
                _nomEnCoursRenommage = value;
                OnPropertyChanged(MembreNomEnCoursRenommage);
            }
        }

        private ICommand _appliquerRenommageCommand;
        /// <summary>
        /// Created on first read; later reads return the same instance.
        /// </summary>
        public ICommand AppliquerRenommageCommand => _appliquerRenommageCommand ?? (_appliquerRenommageCommand = new DelegateCommand(ExecuteAppliquerRenommageCommand));

        private void ExecuteAppliquerRenommageCommand()
        {
            // Going through the property raises the Valeur notification; the staged name is left
            // as it is.
            Valeur = NomEnCoursRenommage;
        }

        internal CommonArbreDC<T> GetParent()
        {
            return _parent;
        }

        internal void ClearValeurs()
        {
            // Removed children keep their own parent link.
            Valeurs.Clear();
        }

        /// <summary>
        /// A root gives 0, its child 1 and a grandchild 2, one recursive call per ancestor.
        /// </summary>
        internal int GetDepth()
        {
            return _parent != null
                ? 1 + _parent.GetDepth()
                : 0;
        }
    }
}
