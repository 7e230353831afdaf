/*
 * Lets the user edit the membership of either a group, meaning which users it holds, or a user,
 * meaning which groups they belong to. The constructor splits the project's entries into those
 * already assigned and those still available. Assigned entries are copied into an editable
 * collection, and a filtered default view over that collection follows the assigned-search text.
 * Importing from Active Directory adds users to both the initial and the assigned lists. The
 * undo/redo objects are built from the assigned collection when the edit is committed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.ProprieteEditor;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    sealed partial class UserMembershipVM : ProprieteVueModeleDCBase
    {
        #region Nom des propriétés

        /// <summary>
        /// Property-name strings are computed once per type from lambda expressions and passed to
        /// OnPropertyChanged by the matching setters.
        /// </summary>
        static readonly string nameof_RechercheElementAffecte = ReflexionHelper<UserMembershipVM>.GetNomMembreAvecAjout(vm => vm.RechercheElementAffecte);
        static readonly string nameof_RechercheElementDisponible = ReflexionHelper<UserMembershipVM>.GetNomMembreAvecAjout(vm => vm.RechercheElementDisponible);
        static readonly string nameof_ListElementsFiltred = ReflexionHelper<UserMembershipVM>.GetNomMembreAvecAjout(vm => vm.ListElementsFiltred);
        static readonly string nameof_SelectedElementFiltred = ReflexionHelper<UserMembershipVM>.GetNomMembreAvecAjout(vm => vm.SelectedElementFiltred);
        static readonly string nameof_IsImportEnCours = ReflexionHelper<UserMembershipVM>.GetNomMembreAvecAjout(vm => vm.IsImportEnCours);

        #endregion

        #region Variables

        readonly ProprietesUtilisateursVM ProprietesUtilisateurs;
        readonly ProprietesGroupesVM ProprietesGroupes;

        readonly UtilisateurBase UtilisateurBase;
        readonly PersistanceProjetClient PersistanceProjetClient;

        /// <summary>
        /// Entries assigned when the view model opens, plus users added later by the Active
        /// Directory import.
        /// </summary>
        readonly ObservableCollection<IUtilisateurBaseVM> listElementsInitiaux;
        /// <summary>
        /// Candidates not yet assigned: users outside the edited group, or groups the edited user
        /// is not in.
        /// </summary>
        readonly ObservableCollection<IUtilisateurBaseVM> listElements;

        readonly bool isUtilisateurAdmin;
        readonly ICollectionView collectionFilteredView;
        /// <summary>
        /// Holds every assigned entry; the search filter lives on collectionFilteredView, so this
        /// collection itself is never filtered.
        /// </summary>
        readonly ObservableCollection<IUtilisateurBaseVM> elementsFiltresAffectes;
        string rechercheElementAffecte;
        string rechercheElementDisponible;
        ObservableCollection<IUtilisateurBaseVM> listElementsFiltred;
        IUtilisateurBaseVM selectedElementFiltred;
        bool isImportEnCours;

        #endregion

        #region Constructeur

        /// <summary>
        /// Anything that is not a UtilisateurGroupe must be a Utilisateur, because both branches
        /// below and Titre hard-cast it and would throw otherwise.
        /// </summary>
        public UserMembershipVM(ProjetAdministratorDC projetDC, UtilisateurBase utilisateurBase, UndoRedoManager undoRedoManager, PersistanceProjetClient persistanceProjetClient)
            : base(false, undoRedoManager, true)
        {
            ProprietesUtilisateurs = projetDC.ProprietesUtilisateurs;
            ProprietesGroupes = projetDC.ProprietesGroupes;
            UtilisateurBase = utilisateurBase;
            PersistanceProjetClient = persistanceProjetClient;
            // Evaluated once here, so a later change in the logged user's rights is not picked up
            // by this instance.
            isUtilisateurAdmin = ((Projet)projetDC.ObjetBinded).GestionUtilisateurs.IsUtilisateurAdmin(projetDC.Environnement.UtilisateurLogged);

            if (utilisateurBase is UtilisateurGroupe)
            {
                // Membership is matched with IsIdentifiable rather than by reference, so a member
                // object distinct from the project's own instance still counts as assigned.
                listElements = new ObservableCollection<IUtilisateurBaseVM>(ProprietesUtilisateurs.GetProprietesUtilisateurs().Select(p => p.Objet).Where(e => !((UtilisateurGroupe)utilisateurBase).Utilisateurs.Any(a => a.IsIdentifiable(e))).OrderBy(b => b, new UtilisateurComparer()).Select(p => new UtilisateurVM(p)));
                listElementsInitiaux = new ObservableCollection<IUtilisateurBaseVM>(((UtilisateurGroupe)utilisateurBase).Utilisateurs.OrderBy(b => b, new UtilisateurComparer()).Select(p => new UtilisateurVM(p)));
            }
            else
            {
                // Both lists for a user come from the project's group list, so a group in the
                // user's Groupes but absent from ProprietesGroupes appears in neither list.
                listElements = new ObservableCollection<IUtilisateurBaseVM>(ProprietesGroupes.ProprietesGroupes.Select(prop => prop.Objet).Where(e => !((Utilisateur)utilisateurBase).Groupes.Any(a => a.IsIdentifiable(e))).OrderBy(b => b, new UtilisateurGroupeComparer()).Select(p => new UtilisateurGroupeVM(p)));
                listElementsInitiaux = new ObservableCollection<IUtilisateurBaseVM>(ProprietesGroupes.ProprietesGroupes.Select(prop => prop.Objet).Where(e => ((Utilisateur)utilisateurBase).Groupes.Any(a => a.IsIdentifiable(e))).OrderBy(b => b, new UtilisateurGroupeComparer()).Select(p => new UtilisateurGroupeVM(p)));
            }

            // The copy lets edits to the assigned list leave listElementsInitiaux untouched.
            elementsFiltresAffectes = new ObservableCollection<IUtilisateurBaseVM>(listElementsInitiaux);

            // The filter is attached to the shared default view of the collection, so every
            // control bound to ElementsFiltresAffectes through that default view is filtered.
            collectionFilteredView = CollectionViewSource.GetDefaultView(ElementsFiltresAffectes);
            collectionFilteredView.Filter += FilterPredicate;

            // The presence rule applies only when editing the admin group; it wraps
            // AdminSupprimable() with a translated message as a warning and is checked right away,
            // so the state is shown on opening.
            if (utilisateurBase is UtilisateurGroupe userGroup && userGroup.IsGroupeAdmin)
            {
                RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(((Projet)projetDC.ObjetBinded).GestionUtilisateurs.AdminSupprimable(), Traduction.rs_ReglePresenceUtilisateurAdmin), EnumRegleIcone.WarningType);
                Regles.Add(regle);
                RegleHelper.Verifier(Regles);
            }

            ProprietesGroupes.IsVider(); // Permet d'activer le bouton valider de la fenêtre d'édition des groupes
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// False for users; true only for a group flagged as a base group.
        /// </summary>
        public bool IsGroupeBase
        {
            get
            {
                var user = UtilisateurBase as UtilisateurGroupe;
                return user != null && user.IsGroupeBase;
            }
        }

        /// <summary>
        /// A user whose IsAD is set still yields false here; only groups count.
        /// </summary>
        public bool IsGroupeActiveDirectory
        {
            get
            {
                return UtilisateurBase is UtilisateurGroupe && UtilisateurBase.IsAD;
            }
        }

        /// <summary>
        /// Collection correspondant aux éléments affectés filtrés par le champ de recherche
        /// </summary>
        public ObservableCollection<IUtilisateurBaseVM> ElementsFiltresAffectes => elementsFiltresAffectes;

        /// <summary>
        /// Titre à afficher
        /// </summary>
        public string Titre
        {
            get
            {
                var group = UtilisateurBase as UtilisateurGroupe;
                if (group != null) return group.Nom + " / " + Traduction.rs_ListeDesUtilisateurs;

                // With Nom "Doe", Prenom "Ann" and Login "adoe", this gives "Doe - Ann - adoe / "
                // followed by the translated groups label.
                var user = (Utilisateur)UtilisateurBase;
                return user.NomUtilisateur + " - " + user.Prenom + " - " + user.Login + " / " + Traduction.rs_ListeDesGroupes;
            }
        }

        /// <summary>
        /// Libellé du champ de recherche des éléments affectés
        /// </summary>
        public string LibelleRechercheElementsAffectes
        {
            get
            {
                return IsGroupe() ? Traduction.rs_RechercherDansListeDesUtilisateursDuGroupe : Traduction.rs_RechercherDansListeDesGroupesUtilisateur;
            }
        }

        /// <summary>
        /// Champ de recherche des éléments affectés
        /// </summary>
        public string RechercheElementAffecte
        {
            get { return rechercheElementAffecte; }
            set
            {
                rechercheElementAffecte = value;
                OnPropertyChanged(nameof_RechercheElementAffecte);
                // Refresh re-runs FilterPredicate over the whole view, so the visible assigned
                // entries follow each keystroke.
                collectionFilteredView.Refresh();
            }
        }

        /// <summary>
        /// Libellé du champ de recherche des éléments disponibles
        /// </summary>
        public string LibelleRechercheElementDisponible
        {
            get
            {
                return IsGroupe() ? Traduction.rs_RechercherDansListeDeTousUtilisateursDuGroupe : Traduction.rs_RechercherDansListeDeTousLesGroupes;
            }
        }

        /// <summary>
        /// Champ de recherche des éléments disponibles
        /// </summary>
        public string RechercheElementDisponible
        {
            get { return rechercheElementDisponible; }
            set
            {
                rechercheElementDisponible = value;
                OnPropertyChanged(nameof_RechercheElementDisponible);

                // Emptying the text clears the results in place instead of replacing the
                // collection, so bound controls receive removal notifications and keep their
                // binding.
                if (string.IsNullOrEmpty(value) && listElementsFiltred != null && listElementsFiltred.Any())
                {
                    listElementsFiltred.Clear();
                }
            }
        }

        public ObservableCollection<IUtilisateurBaseVM> ListElementsFiltred
        {
            get { return listElementsFiltred; }
            private set
            {
                listElementsFiltred = value;
                OnPropertyChanged(nameof_ListElementsFiltred);
            }
        }

        /// <summary>
        /// Valeur sélectionnée dans la liste des éléments affectés
        /// </summary>
        public IUtilisateurBaseVM SelectedElementFiltred
        {
            get { return selectedElementFiltred; }
            set
            {
                selectedElementFiltred = value;
                OnPropertyChanged(nameof_SelectedElementFiltred);
            }
        }

        /// <summary>
        /// Permet de savoir si l'import est en cours
        /// </summary>
        public bool IsImportEnCours
        {
            get { return isImportEnCours; }
            private set
            {
                isImportEnCours = value;
                OnPropertyChanged(nameof_IsImportEnCours);
            }
        }
        #endregion

        #region Commandes

        ICommand supprimerElementCommand;
        /// <summary>
        /// Each command is created on first read and cached; this one takes the clicked entry as
        /// its parameter.
        /// </summary>
        public ICommand SupprimerElementCommand => supprimerElementCommand ?? (supprimerElementCommand = new DelegateCommand<IUtilisateurBaseVM>(SupprimerElement, CanSupprimerElement, false));

        ICommand supprimerTousElementsCommand;
        public ICommand SupprimerTousElementsCommand => supprimerTousElementsCommand ?? (supprimerTousElementsCommand = new DelegateCommand(SupprimerTousElements, CanSupprimerTousElements));

        ICommand ajouterElementCommand;
        public ICommand AjouterElementCommand => ajouterElementCommand ?? (ajouterElementCommand = new DelegateCommand(AjouterElement, CanAjouterElement));

        ICommand rechercherUtilisateurCommand;
        public ICommand RechercherUtilisateurCommand => rechercherUtilisateurCommand ?? (rechercherUtilisateurCommand = new DelegateCommand(RechercherElement, CanRechercherElement));

        /// <summary>
        /// Import les utilisateurs du groupe Active Directory associé
        /// </summary>
        ICommand importerUtilisateursActiveDirectoryCommand;
        public ICommand ImporterUtilisateursActiveDirectoryCommand => importerUtilisateursActiveDirectoryCommand ?? (importerUtilisateursActiveDirectoryCommand = new DelegateCommand(ImporterUtilisateursActiveDirectory, CanImporterUtilisateursActiveDirectory));

        #endregion

        #region Méthodes Privées

#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
        /// <summary>
        /// Only the directory call runs on a worker thread; after the await, the loop and the
        /// collection changes continue on the calling context, which in WPF is the UI thread.
        /// </summary>
        async void ImporterUtilisateursActiveDirectory()
        {
            // Bound controls can show progress from this flag; it is set back to false once the
            // results have been processed.
            IsImportEnCours = true;
            var erreurWarning = new RetourAvecListErreurEtWarnings(false);

            // The edited group's Identifiant is passed as the SID whose members are fetched.
            var retourListUtilisateurs = await Task.Run(() => PersistanceProjetClient.GetUtilisateursFromGroupeBySid(UtilisateurBase.Identifiant));
            // A failed fetch is downgraded to a warning, and no members are added.
            if (!RetourAvecErreurHelper.TryGetRetour(retourListUtilisateurs, out var listUtilisateurs))
            {
                erreurWarning.Warnings.Add(retourListUtilisateurs.ToRetourAvecErreur());
            }
            else
            {
                foreach (var utilisateur in listUtilisateurs)
                {
                    // A member is skipped if its SID already matches a project user or an entry
                    // already assigned here. For example, if three members come back, one already
                    // in the project and one added by an earlier import, only one new user is
                    // created.
                    if (PersistanceProjetClient.Projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(utilisateur.Sid) == null)
                    {
                        if (IdentifiableHelper.GetByIdentifiant(listElementsInitiaux.Select(vm => vm.Objet), utilisateur.Sid) == null)
                        {
                            Utilisateur user = new Utilisateur(PersistanceProjetClient.Projet, PersistanceProjetClient.Projet.GestionUtilisateurs, utilisateur.Login)
                            {
                                NomUtilisateur = utilisateur.Nom,
                                Prenom = utilisateur.Prenom,
                                Email = utilisateur.Email
                            };
                            // Sid and IsActif are set after the initializer, copying the
                            // directory's values onto the new user.
                            user.Sid = utilisateur.Sid;
                            user.IsActif = utilisateur.IsActif;

                            UtilisateurVM  utilisateurVM = new UtilisateurVM(user);
                            // The new entry goes into both lists, so a later import skips it
                            // through the listElementsInitiaux check and the undo snapshot
                            // includes it through ElementsFiltresAffectes. Each list is sorted
                            // after the addition.
                            listElementsInitiaux.Add(utilisateurVM);
                            listElementsInitiaux.Sort();
                            ElementsFiltresAffectes.Add(utilisateurVM);
                            ElementsFiltresAffectes.Sort();
                        }
                    }
                }
            }
            IsImportEnCours = false;

            // Errors are shown before warnings, and each kind gets its own prompt.
            if (erreurWarning.Erreurs.Any())
            {
                Prompt.ShowRetourAvecErreur(erreurWarning);
            }

            // All gathered warnings are merged into one non-blocking message with their combined
            // details.
            if (erreurWarning.Warnings.Count > 0)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, erreurWarning.MessageWarnings, erreurWarning.DetailWarnings));
            }
        }
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void

        #endregion

        #region Méthodes Abstraites

        /// <summary>
        /// Méthode permettant de créer le undoRedo lors de la création de l'objet
        /// </summary>
        /// <returns>UndoRedo</returns>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            // Creation records the same membership snapshot as a modification.
            return CreerUndoRedoPourModification();
        }

        /// <summary>
        /// Méthode permettant de créer le undoRedo lors de la modification de l'objet
        /// </summary>
        /// <returns>UndoRedo</returns>
        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            if (IsGroupe())
            {
                // The snapshot keeps only UtilisateurVM entries, leaves out the one equal to
                // UtilisateurAdmin, and unwraps each into its Utilisateur. It reads the unfiltered
                // collection, so entries hidden by the search still count.
                return new UndoRedoGroupMembership(ProprietesUtilisateurs, UtilisateurBase as UtilisateurGroupe, ElementsFiltresAffectes.Where(e => e is UtilisateurVM e2 && !MyAdministrator.BI.Constante.C.UtilisateurAdmin.IsEgaleA(e2)).Select(e => e.Objet as Utilisateur).ToList());
            }

            // This mirrors the group case for a user: UtilisateurGroupeVM entries other than
            // GroupeAdmin are unwrapped into UtilisateurGroupe objects.
            return new UserGroupMembershipUndoRedo(UtilisateurBase as Utilisateur, ElementsFiltresAffectes.Where(e => e is UtilisateurGroupeVM e2 && !MyAdministrator.BI.Constante.C.GroupeAdmin.IsEgaleA(e2)).Select(e => e.Objet as UtilisateurGroupe).ToList(), ProprietesGroupes);
        }
        #endregion
    }
}
