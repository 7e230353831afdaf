/*
 * Wraps dashboard and dashboard-group model objects in view models that raise change
 * notifications, sit in a parent/child tree and share one ProjetPageDC project. The project is
 * told about selection, pending embedded changes and locking, and its persistence center is called
 * to lock, unlock and remap identifiers. Setting IsModified to true locks the dashboard, while
 * unlocking is a separate explicit call. Groups wrap their children in an observable collection,
 * make themselves each child's parent, walk the tree recursively and work out their own visibility
 * from their children.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Persistance.Interface;
using VelmeRex.RUI.Helper;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEnum.DynamicEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace MyPage.RUI.VueModele.MyDashboardVM
{
    public abstract class DashboardBaseVM<T> : SelectedBaseVM<T>, IDashboardBaseVM<T>
        where T : DashboardBase
    {
        #region Fields
        /// <summary>
        /// Project shared by every dashboard view model; it holds the selected dashboard, the
        /// embedded-pending flag and the persistence center used for locks and identifier changes.
        /// </summary>
        private readonly ProjetPageDC _projet;
        private readonly ItemExtensionVM _itemExtensionVM;
        private DashboardGroupeVM _parent;

        private EnumDroit _accesPublic;
        /// <summary>
        /// Property names are resolved once per closed generic type from the lambda and then reused
        /// for every OnPropertyChanged call.
        /// </summary>
        private static readonly string _AccesPublicName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.AccesPublic);

        private bool _isModified = false;
        private static readonly string _IsModifiedName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.IsModified);

        private bool _isVerrouilledForOthers = false;

        private string _Nom;
        private static readonly string _NomName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.Nom);

        private bool _isInEdition;
        private static readonly string _IsInEditionName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.IsInEdition);
        private string _nomEnCoursRenommage;
        private static readonly string _NomEnCoursRenommageName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.NomEnCoursRenommage);

        private static readonly string _IsCollaboratifVerrouilledName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.IsCollaboratifVerrouilled);
        private static readonly string _IsVerrouilledName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.IsVerrouilled);

        private bool _isIdNotUnique;
        private static readonly string _IsIdNotUniqueName = ReflexionHelper<DashboardBaseVM<T>>.GetNomMembreAvecAjout(x => x.IsIdNotUnique);
        #endregion

        #region PublicProperties
        public ItemExtensionVM ItemExtensionVM => _itemExtensionVM;

        public DashboardGroupeVM Parent
        {
            get => _parent;
            private set => _parent = value;
        }
        IMyGroupe? IMyComposite.Parent => Parent;

        public void SetParent(DashboardGroupeVM parent)
        {
            Parent = parent;
        }

        public string Identifiant => ObjetBinded.Identifiant;

        public Droit Droit => ObjetBinded.Droit;

        public EnumDroit AccesPublic
        {
            get => _accesPublic;
            set
            {
                _accesPublic = value;
                OnPropertyChanged(_AccesPublicName);
            }
        }
        /// <summary>
        /// Copies the public access level from the bound object's rights, marks embedded data as
        /// pending and also notifies IsVisible, since visibility can depend on that access.
        /// </summary>
        public void MettreAJourAccesPublic()
        {
            _projet.embeddedGuidPending = true;
            AccesPublic = ObjetBinded.Droit.AccesPublic;
            OnPropertyChanged(_IsVisibleName);
        }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                // Each set to true locks the dashboard again, even if it was already modified;
                // setting false does not unlock it, DeverrouillerDashboard must be called for
                // that.
                if (value == true)
                {
                    VerrouillerDashboard();
                }
                _isModified = value;
                OnPropertyChanged(_IsModifiedName);
            }
        }
        /// <summary>
        /// Si on veut savoir si c'est active.
        /// </summary>
        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                // Only selecting writes the project's selectedDashboard; deselecting leaves the
                // project's selection unchanged.
                if (value)
                {
                    _projet.selectedDashboard = this;
                }

                base.IsSelected = value;
            }
        }

        /// <summary>
        /// True once this client has locked the dashboard through VerrouillerDashboard; it raises
        /// no notification.
        /// </summary>
        public bool IsVerrouilleForOthers { get => _isVerrouilledForOthers; private set => _isVerrouilledForOthers = value; }

        public string Nom
        {
            get => this.ObjetBinded.Nom;
            set
            {
                // The name lives only on the bound object, and nothing is notified when the value
                // is unchanged.
                if (value != ObjetBinded.Nom)
                {
                    this.ObjetBinded.Nom = value;
                    OnPropertyChanged(_NomName);
                }
            }
        }
        public bool IsInEdition
        {
            get => _isInEdition;
            set
            {
                _isInEdition = value;
                OnPropertyChanged(_IsInEditionName);
            }
        }
        public string NomEnCoursRenommage
        {
            get
            {
                // A null or blank rename buffer is refilled from the current Nom on every read, so
                // clearing the buffer brings back the real name.
                if (string.IsNullOrWhiteSpace(_nomEnCoursRenommage))
                {
                    _nomEnCoursRenommage = Nom;
                }
                return _nomEnCoursRenommage;
            }
            set
            {
                if (_nomEnCoursRenommage != value)
                {
                    _nomEnCoursRenommage = value;
                    OnPropertyChanged(_NomEnCoursRenommageName);
                }
            }
        }

        public bool IsImportVerrouilled => ItemExtensionVM.IsExtension;
        public bool IsCollaboratifVerrouilled => Collaboratif.IsUtilised;
        /// <summary>
        /// Virtual; true when the collaborative container reports the item in use or the item is an
        /// imported extension.
        /// </summary>
        public virtual bool IsVerrouilled => IsCollaboratifVerrouilled || IsImportVerrouilled;

        /// <summary>
        /// The locking properties are computed and have no setters, so whoever changes the
        /// collaborative or extension state must call this to refresh bindings and the project's
        /// embedded commands.
        /// </summary>
        public void MettreAJourVerrouillage()
        {
            OnPropertyChanged(_IsVerrouilledName);
            OnPropertyChanged(_IsCollaboratifVerrouilledName);
            _projet.RafraichirCommandesEmbedded();
        }
        /// <summary>
        /// Locks by the current identifier in the persistence center and records this project's
        /// persistence token as the modifier.
        /// </summary>
        public void VerrouillerDashboard()
        {
            _projet.GetPersistanceCenter().VerrouillerDashboard(this.ObjetBinded.Identifiant);
            this.Collaboratif.SetModificateur(_projet.GetJetonPersistance());
            IsVerrouilleForOthers = true;
        }
        public void DeverrouillerDashboard()
        {
            // Does nothing unless this client took the lock, and keeps the lock while the
            // collaborative container reports the dashboard in use.
            if (IsVerrouilleForOthers == false || IsCollaboratifVerrouilled)
            {
                return;
            }
            _projet.GetPersistanceCenter().DeverrouillerDashboard(this.ObjetBinded.Identifiant);
            IsVerrouilleForOthers = false;
        }
        public bool IsIdNotUnique
        {
            get
            {
                // Recomputed on every read: with three project dashboards sharing this identifier
                // the count is 3 > 1, giving true. The getter raises no notification;
                // mettreAJourIdNonUnique goes through the setter for that.
                _isIdNotUnique = _projet.Dashboards.Count(e => e.Identifiant == this.ObjetBinded.Identifiant) > 1;
                return _isIdNotUnique;
            }
            private set
            {
                _isIdNotUnique = value;
                OnPropertyChanged(_IsIdNotUniqueName);
            }
        }

        private ICommand? _RegenererIdCommand;
        /// <summary>
        /// Created on first access and cached in the field afterwards.
        /// </summary>
        public ICommand RegenererIdCommand => _RegenererIdCommand ?? (_RegenererIdCommand = new DelegateCommand(async () =>
        {
            // Selects the dashboard first, so the project's selectedDashboard points at it while
            // the question is shown.
            this.IsSelected = true;

            if (Prompt.ShowMessage
                (
                    string.Format(Traduction.rs_VoulezVousRegenererIdDashboard, ObjetBinded.Nom),
                    EnumCustomDialogIcons.Question,
                    EnumBoutonsDialog.YesNo
                )
                == EnumDialogResult.Oui)
            {
                // The old identifier is kept so the persistence center can remap its entry from
                // the old value to the new one.
                string old = ObjetBinded.Identifiant;
                ObjetBinded.SetIdentifiant(DashboardBase.GenererId());
                _projet.GetPersistanceCenter()?.MettreAJourIdDashboard(old, ObjetBinded.Identifiant, ObjetBinded.NomComplet);
                // The identifier has already been replaced, so the lock that IsModified takes is
                // placed on the new identifier.
                IsModified = true;
                _projet.embeddedGuidPending = true;
                _projet.EnregistrerProjetAsync();
                // Regenerating one identifier can make a former duplicate unique, so every
                // dashboard's flag is recomputed and notified.
                mettreAJourIdNonUnique();
            }

        }));

        private void mettreAJourIdNonUnique()
        {
            _projet.Dashboards.ForEach(e =>
            {
                // The type pattern only matches view models with the same T, so dashboards of
                // another closed type are skipped here.
                if (e is DashboardBaseVM<T> item && item != null)
                {
                    item.IsIdNotUnique = _projet.Dashboards.Count(d => d.Identifiant == item.Identifiant) > 1;
                }
            });
        }

        #endregion     
        #region RegionCollaboratifProperties

        /// <summary>
        /// Init-only; a subclass must set it in its constructor because IsCollaboratifVerrouilled
        /// and DeverrouillerDashboard read it.
        /// </summary>
        public ConteneurCollaboratifClientPageVM Collaboratif { get; protected init; }

        #endregion

        #region Method
        /// <summary>
        /// The parent is null for a top-level item. The extension view model gets a delegate rather
        /// than a string, so it always reads the current name.
        /// </summary>
        protected DashboardBaseVM(T objetbinded, DashboardGroupeVM? parent, ProjetPageDC projet, ISelecteur selecteur) : base(objetbinded,selecteur)
        {
            this.Parent = parent;
            this._projet = projet;
            this._itemExtensionVM = new ItemExtensionVM(ObjetBinded.InfoExtension, () => Nom);
        }

        public abstract void GererDroit(GestionUtilisateurs gestionUtilisateur, Utilisateur utilisateur);

        public abstract bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false);
        #endregion
    }
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DashboardGroupeVM : DashboardBaseVM<DashboardGroupe>, IMyGroupe<IDashboardBaseVM, DashboardGroupeVM, MyObservableDashboardCollection>
    {
        #region Fields

        private readonly MyObservableDashboardCollection _liste;

        #endregion
        #region PublicProperties
        public MyObservableDashboardCollection Liste => _liste;
        System.Collections.IList IMyGroupe.Liste => this.Liste;
        #endregion
        #region Method

        internal DashboardGroupeVM(DashboardGroupe objectbinded, DashboardGroupeVM? parent, ProjetPageDC projet, ISelecteur e) : base(objectbinded, parent, projet, e)
        {
            // Children are wrapped from the bound group's own list and then given this group as
            // parent; Collaboratif is assigned last, after the base constructor has run.
            _liste = new MyObservableDashboardCollection(ObjetBinded.Liste, projet, e);
            foreach (IMyCompositeAvecSetParent<IDashboardBaseVM, DashboardGroupeVM, MyObservableDashboardCollection> item in this.Liste)
            {
                item.SetParent(this);
            }
            Collaboratif = new ConteneurCollaboratifClientPageVM(this, objectbinded);
        }

        /// <summary>
        /// Depth-first and flattened: groups are never yielded, only the leaves beneath them. A
        /// group holding d1 and a subgroup with d2 yields d1, then d2.
        /// </summary>
        public IEnumerable<IDashboardBaseVM> Enumerer()
        {
            foreach (var item in _liste)
            {
                if (item is DashboardGroupeVM groupe)
                {
                    foreach (var groupedItem in groupe.Enumerer())
                    {
                        yield return groupedItem;
                    }
                }
                else if (item is IDashboardBaseVM elem)
                {
                    yield return elem;
                }
            }
        }

        /// <summary>
        /// Recurses into nested groups, then yields each group whose collaborative container
        /// reports it in use.
        /// </summary>
        internal IEnumerable<DashboardGroupeVM> EnumererGroupes()
        {
            // Post-order: the groups in use inside a nested group come out before that nested
            // group itself does.
            foreach (var item in _liste)
            {
                if (item is DashboardGroupeVM groupe)
                {
                    foreach (var groupedItem in groupe.EnumererGroupes())
                    {
                        yield return groupedItem;
                    }
                }
                if (item is DashboardGroupeVM elem && elem.Collaboratif.IsUtilised)
                {
                    yield return elem;
                }
            }
        }

        /// <summary>
        /// Enumerates only the direct children, unlike Enumerer, which descends into subgroups.
        /// </summary>
        public IEnumerator<IDashboardBaseVM> GetEnumerator()
        {
            return this.Liste.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int Count => this.Liste.Count;

        public override bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // Case-insensitive substring match on the name; isRechercherGroupe is not used by
            // groups.
            return Nom.Contains(recherche, System.StringComparison.OrdinalIgnoreCase);
        }

        public override void GererDroit(GestionUtilisateurs gestionUtilisateur, Utilisateur utilisateur)
        {
            // Rights are applied to the children first so that their IsVisible is current before
            // the group's own visibility is worked out.
            foreach (IDashboardBaseVM item in Liste)
            {
                item.GererDroit(gestionUtilisateur, utilisateur);
            }

            // An administrator always sees the group; anyone else sees it only if at least one
            // child is visible, so an empty group is shown to administrators only.
            this.IsVisible = gestionUtilisateur.IsUtilisateurAdmin(utilisateur) || Liste.Any(e => e.IsVisible == true);
        }
        #endregion
    }
}
