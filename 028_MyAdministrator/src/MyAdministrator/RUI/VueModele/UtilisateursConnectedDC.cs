/*
 * Keeps a bindable list of connected users and their tokens, and lets the view sort it by one
 * column at a time. The instance constructor fills the list from the service, and the rest of the
 * program keeps it current with Reload, AddConnection and RemoveConnection. Sorting works on the
 * collection's default WPF view: each Trier command cycles that view's CustomSort through
 * ascending, descending and none. The twelve IsSort flags are read back from CustomSort rather
 * than stored, and the static constructor caches the names that RaiseIsSortNomAscendDescend passes
 * to OnPropertyChanged after every sort change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyKernel.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    #region Class

    /// <summary>
    /// View model for the connected-users grid: one UtilisateurConnectedVM per user, each holding
    /// that user's tokens. Rows are only ever mutated in place and the collection instance is never
    /// replaced, so the cached view and its sort stay attached to what the grid shows.
    /// </summary>
    public sealed class UtilisateursConnectedDC : VueModeleBase
    {
        #region Fields

        /// <summary>
        /// Default view of _utilisateursConnected, captured once in the constructor. Its CustomSort
        /// is the only sort state in this class, and every IsSort getter casts it to
        /// UtilisateurConnectedComparer, so it may hold only that type or null.
        /// </summary>
        private readonly ListCollectionView                          _utilisateursConnectedView;
        /// <summary>
        /// Backing list for the grid; created once and only cleared or edited afterwards, because
        /// the view in _utilisateursConnectedView was built over this exact instance.
        /// </summary>
        private readonly ObservableCollection<UtilisateurConnectedVM> _utilisateursConnected;

        private ICommand _trierNomCommand;
        /// <summary>
        /// Each of these static names is computed once by the static constructor and only used as
        /// the property name passed to OnPropertyChanged.
        /// </summary>
        private static readonly string _isSortNomAscendMemberName;
        private static readonly string _isSortNomDescendMemberName;

        private ICommand _trierPrenomCommand;
        private static readonly string _isSortPrenomAscendMemberName;
        private static readonly string _isSortPrenomDescendMemberName;

        private ICommand _trierEmailCommand;
        private static readonly string _isSortEmailAscendMemberName;
        private static readonly string _isSortEmailDescendMemberName;

        private ICommand _trierProduitCommand;
        private static readonly string _isSortProduitAscendMemberName;
        private static readonly string _isSortProduitDescendMemberName;

        private ICommand _trierMachineCommand;
        private static readonly string _isSortMachineAscendMemberName;
        private static readonly string _isSortMachineDescendMemberName;

        private ICommand _trierSessionCommand;
        private static readonly string _isSortSessionAscendMemberName;
        private static readonly string _isSortSessionDescendMemberName;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once per type, before first use, and builds a lambda e =&gt; e.IsSortXxx for each
        /// of the twelve flags from the getter's reflected MethodInfo, then stores what
        /// ReflexionHelper returns for it. If a property is renamed without updating its "get_..."
        /// string here, GetMethod returns null, Expression.Property throws, and the type can no
        /// longer be initialised.
        /// </summary>
        static UtilisateursConnectedDC()
        {
            #region IsSortNomAscend

            // The same parameter name "e" is recreated for each lambda; each lambda uses only its
            // own parameter, so reusing the variable p is harmless.
            var p                       = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            // Looks up the compiler-generated getter by its name and with no arguments, giving the
            // MethodInfo that Expression.Property needs.
            var pputIsSortNomAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortNomAscend", Type.EmptyTypes);

            // The lambda is built by hand instead of written as e => e.IsSortNomAscend, but the
            // result passed to the helper has the same shape.
            _isSortNomAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortNomAscendInfo), p));

            #endregion

            #region IsSortNomDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortNomDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortNomDescend", Type.EmptyTypes);

            _isSortNomDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortNomDescendInfo),
                                                                    p));

            #endregion

            #region IsSortPrenomAscend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortPrenomAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortPrenomAscend", Type.EmptyTypes);

            _isSortPrenomAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortPrenomAscendInfo),
                                                                    p));

            #endregion

            #region IsSortPrenomDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortPrenomDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortPrenomDescend", Type.EmptyTypes);

            _isSortPrenomDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(
                                                                    Expression.Property(p, pputIsSortPrenomDescendInfo),
                                                                    p));

            #endregion

            #region IsSortEmailAscend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortEmailAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortEmailAscend", Type.EmptyTypes);

            _isSortEmailAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortEmailAscendInfo),
                                                                    p));

            #endregion

            #region IsSortEmailDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortEmailDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortEmailDescend", Type.EmptyTypes);

            _isSortEmailDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortEmailDescendInfo),
                                                                    p));

            #endregion

            #region IsSortProduitAscend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortProduitAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortProduitAscend", Type.EmptyTypes);

            _isSortProduitAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortProduitAscendInfo),
                                                                    p));

            #endregion

            #region IsSortProduitDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortProduitDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortProduitDescend", Type.EmptyTypes);

            _isSortProduitDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(
                                                                    Expression.Property(p, pputIsSortProduitDescendInfo),
                                                                    p));

            #endregion

            #region IsSortMachineAscend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortMachineAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortMachineAscend", Type.EmptyTypes);

            _isSortMachineAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortMachineAscendInfo),
                                                                    p));

            #endregion

            #region IsSortMachineDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortMachineDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortMachineDescend", Type.EmptyTypes);

            _isSortMachineDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(
                                                                    Expression.Property(p, pputIsSortMachineDescendInfo),
                                                                    p));

            #endregion

            #region IsSortSessionAscend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortSessionAscendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortSessionAscend", Type.EmptyTypes);

            _isSortSessionAscendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(Expression.Property(p, pputIsSortSessionAscendInfo),
                                                                    p));

            #endregion

            #region IsSortSessionDescend

            p = Expression.Parameter(typeof(UtilisateursConnectedDC), "e");
            var pputIsSortSessionDescendInfo = typeof(UtilisateursConnectedDC).GetMethod("get_IsSortSessionDescend", Type.EmptyTypes);

            _isSortSessionDescendMemberName = ReflexionHelper<UtilisateursConnectedDC>.GetNomMembreAvecAjout(
             Expression.Lambda<Func<UtilisateursConnectedDC, bool>>(
                                                                    Expression.Property(p, pputIsSortSessionDescendInfo),
                                                                    p));

            #endregion
        }

        /// <summary>
        /// Loads the current connections once; if the service call fails the list simply starts
        /// empty, and the view is still created so sorting and later updates work.
        /// </summary>
        internal UtilisateursConnectedDC(ServiceSerialisationClient serviceDc)
        {
            // The collection must exist before GetDefaultView is called below, and it is the
            // instance shared with the grid from then on.
            _utilisateursConnected = [];
            // Result wrapper: IsOperationReussie says whether Retour can be used; Retour is read
            // only when it is true.
            var raLicenceJetons = serviceDc.GetLicencesConnected();

            if (raLicenceJetons.IsOperationReussie)
            {
                // Each returned licence/token entry becomes one row, and the service is passed on
                // to every row.
                UtilisateursConnected.AddRange(raLicenceJetons.Retour
                                                              .Select(lj => new UtilisateurConnectedVM(lj, serviceDc)));
            }

            // For an ObservableCollection, WPF's default view is a ListCollectionView, and any
            // control bound to UtilisateursConnected gets the same view, so the CustomSort set on
            // it sorts the bound grid.
            _utilisateursConnectedView =
                (ListCollectionView)CollectionViewSource.GetDefaultView(UtilisateursConnected);
        }

        /// <summary>
        /// Refreshes the rows from the service while keeping the same collection, view and current
        /// CustomSort.
        /// </summary>
        internal void Reload(ServiceSerialisationClient serviceDc)
        {
            var raLicenceJetons = serviceDc.GetLicencesConnected();

            // On a failed call nothing is cleared, so the user keeps the last good list instead of
            // an empty grid.
            if (raLicenceJetons.IsOperationReussie)
            {
                // Cleared and refilled in place rather than replaced, because the view and the
                // grid binding both hold this instance.
                UtilisateursConnected.Clear();
                UtilisateursConnected.AddRange(raLicenceJetons.Retour
                                                              .Select(lj => new UtilisateurConnectedVM(lj, serviceDc)));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the bound rows; AddConnection and RemoveConnection look rows up here by user id.
        /// </summary>
        public ObservableCollection<UtilisateurConnectedVM> UtilisateursConnected => _utilisateursConnected;

        #endregion

        #region Methods

        /// <summary>
        /// Records one new connection. Rows are keyed by user id: a first connection for a user
        /// adds a row built from a new LicenceJetonsDTO with that one token, and a later one
        /// appends the token to that user's existing row.
        /// </summary>
        internal void AddConnection(AuthUserDTO userConnecte, Jeton jeton, ServiceSerialisationClient serviceDc)
        {
            // The first row whose user id equals userConnecte.Id; at most one row per user is
            // expected, since this method creates a row only when none matches.
            var lic = UtilisateursConnected.FirstOrDefault(u => u.GetUserId() == userConnecte.Id);

            if (lic is null)
            {
                UtilisateursConnected.Add(new UtilisateurConnectedVM(new LicenceJetonsDTO(userConnecte, jeton),
                                                                     serviceDc));
            }
            else
            {
                // The token goes straight into the bound DTO's list, so the row is asked below to
                // re-raise the properties it derives from the tokens.
                lic.ObjetBinded.Jetons.Add(jeton);
                // Without this call the row would keep showing the counts or values computed
                // before the token was added.
                lic.NotifyJetonPropertiesChanged();
            }
        }

        /// <summary>
        /// Undoes one connection. Unknown users are ignored; for a known user one matching token is
        /// removed, and the whole row goes when that user has no token left.
        /// </summary>
        internal void RemoveConnection(AuthUserDTO userConnecte, Jeton jeton)
        {
            var lic = UtilisateursConnected.FirstOrDefault(u => u.GetUserId() == userConnecte.Id);

            if (lic is not null)
            {
                // Tokens are matched with JetonComparer rather than by reference, because the
                // jeton passed in need not be the same instance as the one stored in the list.
                var comparer      = new JetonComparer();
                // Only the first equal token is taken, so one call removes one token even if
                // several equal ones are stored.
                var jetonAEnlever = lic.ObjetBinded.Jetons.FirstOrDefault(j => comparer.Equals(j, jeton));

                if (jetonAEnlever is not null)
                {
                    lic.ObjetBinded.Jetons.Remove(jetonAEnlever);
                }

                // Checked even when no token matched, so a row whose token list is already empty
                // is also removed here.
                if (lic.ObjetBinded.Jetons.Count is 0)
                {
                    // Removing the row raises a collection change, so the view drops it without
                    // any notify call.
                    UtilisateursConnected.Remove(lic);
                }
                else
                {
                    // The row stays, so its token-derived properties are re-raised as in
                    // AddConnection.
                    lic.NotifyJetonPropertiesChanged();
                }
            }
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Created lazily on first read by the binding and then reused; the other five Trier
        /// commands follow the same pattern.
        /// </summary>
        public ICommand TrierNomCommand => _trierNomCommand ??= new DelegateCommand(TrierNom);

        /// <summary>
        /// Each click moves the Nom sort one step: none → ascending → descending → none. For
        /// example, with Prenom sorted ascending, both Nom flags are false, so a Nom ascending
        /// comparer replaces the Prenom sort: only one column is ever sorted at a time.
        /// </summary>
        private void TrierNom()
        {
            // Returns without changing anything if no view was obtained.
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            // True when nothing is sorted or another column is, so the first click on Nom always
            // starts ascending.
            if (IsSortNomAscend is false && IsSortNomDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Nom, true);
            }
            else if (IsSortNomAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Nom, false);
            }
            else if (IsSortNomDescend)
            {
                // Setting CustomSort to null leaves the rows in the order of the underlying
                // collection.
                _utilisateursConnectedView.CustomSort = null;
            }

            // All twelve flags are raised, not just Nom's, because the previous column's arrow
            // must also turn off when the sort moves to this column.
            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// Derived on every read from the view's comparer, so it cannot disagree with the actual
        /// sort; false when no comparer is set.
        /// </summary>
        public bool IsSortNomAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                // The cast relies on CustomSort holding only comparers created by the Trier
                // methods of this class.
                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Nom && custom.IsAscending;
            }
        }

        /// <summary>
        /// Mirror of IsSortNomAscend: true only while the Nom comparer sorts descending.
        /// </summary>
        public bool IsSortNomDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Nom && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Same three-step cycle as TrierNomCommand, applied to the Prenom column.
        /// </summary>
        public ICommand TrierPrenomCommand => _trierPrenomCommand ??= new DelegateCommand(TrierPrenom);

        /// <summary>
        /// Any click that starts a Prenom sort replaces the sort on whichever column had it before.
        /// </summary>
        private void TrierPrenom()
        {
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            if (IsSortPrenomAscend is false && IsSortPrenomDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Prenom, true);
            }
            else if (IsSortPrenomAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Prenom, false);
            }
            else if (IsSortPrenomDescend)
            {
                _utilisateursConnectedView.CustomSort = null;
            }

            // Raises every flag, so the column that held the sort before loses its indicator too.
            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// True only while the view's comparer sorts Prenom ascending.
        /// </summary>
        public bool IsSortPrenomAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Prenom && custom.IsAscending;
            }
        }

        /// <summary>
        /// True only while the view's comparer sorts Prenom descending.
        /// </summary>
        public bool IsSortPrenomDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Prenom && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Same three-step cycle, applied to the Email column.
        /// </summary>
        public ICommand TrierEmailCommand => _trierEmailCommand ??= new DelegateCommand(TrierEmail);

        private void TrierEmail()
        {
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            // Neither Email flag set means no sort or another column's sort, so this click starts
            // ascending.
            if (IsSortEmailAscend is false && IsSortEmailDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Email, true);
            }
            else if (IsSortEmailAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Email, false);
            }
            else if (IsSortEmailDescend)
            {
                _utilisateursConnectedView.CustomSort = null;
            }

            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// Email ascending flag, read back from the comparer as for Nom.
        /// </summary>
        public bool IsSortEmailAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Email && custom.IsAscending;
            }
        }

        public bool IsSortEmailDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Email && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Same three-step cycle, applied to the Produit column.
        /// </summary>
        public ICommand TrierProduitCommand => _trierProduitCommand ??= new DelegateCommand(TrierProduit);

        private void TrierProduit()
        {
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            // First click on Produit, from no sort or another column's sort, sorts ascending.
            if (IsSortProduitAscend is false && IsSortProduitDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Produit, true);
            }
            else if (IsSortProduitAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Produit, false);
            }
            else if (IsSortProduitDescend)
            {
                _utilisateursConnectedView.CustomSort = null;
            }

            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// Produit ascending flag, read back from the comparer.
        /// </summary>
        public bool IsSortProduitAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Produit && custom.IsAscending;
            }
        }

        public bool IsSortProduitDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Produit && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Same three-step cycle, applied to the Machine column.
        /// </summary>
        public ICommand TrierMachineCommand => _trierMachineCommand ??= new DelegateCommand(TrierMachine);

        private void TrierMachine()
        {
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            // First click on Machine, from no sort or another column's sort, sorts ascending.
            if (IsSortMachineAscend is false && IsSortMachineDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Machine, true);
            }
            else if (IsSortMachineAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Machine, false);
            }
            else if (IsSortMachineDescend)
            {
                _utilisateursConnectedView.CustomSort = null;
            }

            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// Machine ascending flag, read back from the comparer.
        /// </summary>
        public bool IsSortMachineAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Machine && custom.IsAscending;
            }
        }

        public bool IsSortMachineDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Machine && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Same three-step cycle, applied to the Session column.
        /// </summary>
        public ICommand TrierSessionCommand => _trierSessionCommand ??= new DelegateCommand(TrierSession);

        private void TrierSession()
        {
            if (_utilisateursConnectedView is null)
            {
                return;
            }

            // First click on Session, from no sort or another column's sort, sorts ascending.
            if (IsSortSessionAscend is false && IsSortSessionDescend is false)
            {
                _utilisateursConnectedView.CustomSort = new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Session, true);
            }
            else if (IsSortSessionAscend)
            {
                _utilisateursConnectedView.CustomSort =
                    new UtilisateurConnectedComparer(ColonneLicenceJetonEnum.Session, false);
            }
            else if (IsSortSessionDescend)
            {
                // Third click on Session clears the sort entirely.
                _utilisateursConnectedView.CustomSort = null;
            }

            RaiseIsSortNomAscendDescend();
        }

        /// <summary>
        /// Session ascending flag, read back from the comparer.
        /// </summary>
        public bool IsSortSessionAscend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Session && custom.IsAscending;
            }
        }

        /// <summary>
        /// Session descending flag; at most one of the twelve flags is true at a time since the
        /// view holds a single comparer.
        /// </summary>
        public bool IsSortSessionDescend
        {
            get
            {
                if (_utilisateursConnectedView?.CustomSort is null)
                {
                    return false;
                }

                var custom = (UtilisateurConnectedComparer)_utilisateursConnectedView.CustomSort;

                return custom.SelectedColumn is ColonneLicenceJetonEnum.Session && custom.IsAscending is false;
            }
        }

        /// <summary>
        /// Called by all six Trier methods; since any of them can move the sort away from another
        /// column, all twelve flags are re-raised each time, using the names cached by the static
        /// constructor.
        /// </summary>
        private void RaiseIsSortNomAscendDescend()
        {
            OnPropertyChanged(_isSortNomAscendMemberName);
            OnPropertyChanged(_isSortNomDescendMemberName);
            OnPropertyChanged(_isSortPrenomAscendMemberName);
            OnPropertyChanged(_isSortPrenomDescendMemberName);
            OnPropertyChanged(_isSortEmailAscendMemberName);
            OnPropertyChanged(_isSortEmailDescendMemberName);
            OnPropertyChanged(_isSortProduitAscendMemberName);
            OnPropertyChanged(_isSortProduitDescendMemberName);
            OnPropertyChanged(_isSortMachineAscendMemberName);
            OnPropertyChanged(_isSortMachineDescendMemberName);
            OnPropertyChanged(_isSortSessionAscendMemberName);
            OnPropertyChanged(_isSortSessionDescendMemberName);
        }

        #endregion
    }
    #endregion
}
