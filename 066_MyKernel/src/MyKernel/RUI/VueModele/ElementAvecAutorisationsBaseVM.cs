/*
 * Provides a tree node view model, either a group or an element, that shows and edits one
 * authorization per user column, with undo and redo. Each node caches the value returned by the
 * subclass's InnerGetAutorisation for each user. CheckChanged validates a click, computes the next
 * value and wraps it in an AutorisationChangeAction. That action's constructor builds sub-actions
 * for every descendant. Do and Undo apply a value through the subclass's InterneCheckChanged,
 * clear the cached entries for that user on the node and all its ancestors, and refresh the
 * override counters.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Securite.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    //Groupe ou Element.
    public abstract class ElementAvecAutorisationsBaseVM : VueModeleBase, IMyGroupeVM, IOuvrable, IDelivery
    {
        /// <summary>
        /// Null for a root node. The parent chain is walked by MettreAJourLigneEtParents,
        /// EnumererParents and the IMyComposite.Parent view.
        /// </summary>
        protected readonly ElementAvecAutorisationsBaseVM _Parent;
        protected readonly UndoRedoManager _UndoRedoManager;
        protected readonly GestionUtilisateurs _GestionUtilisateurs;
        protected readonly ISurchargesCountersOwner _CountersOwner;
        protected readonly Action<string, string> _AfficherToaster;

        /// <summary>
        /// Member names computed once and passed to OnPropertyChanged, so bindings stay in step
        /// with the properties.
        /// </summary>
        public static readonly string NomName = ReflexionHelper<ElementAvecAutorisationsBaseVM>.GetNomMembreAvecAjout(a => a.Nom);
        public static readonly string ListeEnfantsName = ReflexionHelper<ElementAvecAutorisationsBaseVM>.GetNomMembreAvecAjout(a => a.ListeEnfants);
        /// <summary>
        /// Child nodes, exposed as ListeEnfants and as IMyGroupe.Liste. BuildChangeActions walks
        /// this list to propagate a change downwards.
        /// </summary>
        private readonly ObservableCollection<ElementAvecAutorisationsBaseVM> childrenItems = new ObservableCollection<ElementAvecAutorisationsBaseVM>();
        private bool isOpen;
        public static readonly string IsOuvertName = ReflexionHelper<ElementAvecAutorisationsBaseVM>.GetNomMembreAvecAjout(a => a.IsOuvert);
        
        /// <summary>
        /// Holds one computed authorization per user. Entries stay until MettreAJourLigne clears
        /// them, so any change to the underlying data must be followed by an invalidation.
        /// </summary>
        private readonly Dictionary<IUtilisateurBaseVM, EnumAutorisation> autorisationsCache = new Dictionary<IUtilisateurBaseVM, EnumAutorisation>();
        private static readonly string FakePropertyName = ReflexionHelper<ElementAvecAutorisationsBaseVM>.GetNomMembreAvecAjout(a => a.FakeProperty);
        private ICommand changerAutorisationCommand;

        public abstract string Nom { get; }
        protected abstract bool IsPropagerCheck { get; }
        /// <summary>
        /// Computes the real authorization for a user. GetAutorisation calls it only on a cache
        /// miss.
        /// </summary>
        protected abstract EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateurBase);
        public abstract bool IsSurcharge(IUtilisateurBaseVM utilisateurBase);
        /// <summary>
        /// Applies a value to the underlying data for the user. AutorisationChangeAction calls it
        /// on Do with the new value and on Undo with the old one.
        /// </summary>
        protected abstract void InterneCheckChanged(IUtilisateurBaseVM utilisateurBaseVM, EnumAutorisation newValue);

        protected ElementAvecAutorisationsBaseVM(ElementAvecAutorisationsBaseVM parent, UndoRedoManager undoRedoManager, GestionUtilisateurs gestionUtilisateurs, ISurchargesCountersOwner countersOwner, Action<string, string> afficherToaster)
        {
            _Parent = parent;
            _UndoRedoManager = undoRedoManager;
            _GestionUtilisateurs = gestionUtilisateurs;
            _CountersOwner = countersOwner;
            _AfficherToaster = afficherToaster;
        }

        public ObservableCollection<ElementAvecAutorisationsBaseVM> ListeEnfants => childrenItems;

        /// <summary>
        /// Setting true calls OuvrirItem every time, even when the node was already open. Setting
        /// false only raises the notification.
        /// </summary>
        public bool IsOuvert
        {
            get => isOpen;
            set
            {
                isOpen = value;
                if (isOpen)
                {
                    OuvrirItem();
                }
                OnPropertyChanged(IsOuvertName);
            }
        }
        
        public string FakeProperty => string.Empty; // Utilisé afin de pouvoir changer la valeur de la property.
        /// <summary>
        /// Clears the cached values for the given users, cascading through groups, then raises a
        /// change on FakeProperty so the row's bindings read the values again.
        /// </summary>
        public void MettreAJourLigne(IEnumerable<IUtilisateurBaseVM> utilisateursBaseVM)
        {
            utilisateursBaseVM.ForEach(e =>
            {
                RemoveAutorisationCascade(e);
            });
            OnPropertyChanged(FakePropertyName); //Afin de rafraichir l'élément courrant.
        }

        /// <summary>
        /// Removes the user's cache entry. When the user is a group, it also removes entries for
        /// related users, recursively, so nested groups cascade too.
        /// </summary>
        private void RemoveAutorisationCascade(IUtilisateurBaseVM e)
        {
            autorisationsCache.Remove(e);
            if (e is UtilisateurGroupeVM uGVM)
            {
                // The keys are copied to a list because the recursive call removes entries from
                // the dictionary, and enumerating Keys while removing would throw.
                foreach (IUtilisateurBaseVM uBVM in autorisationsCache.Keys.Where(a => a != e).ToList())
                {
                    // A base group invalidates every other cached user. Any other group
                    // invalidates only UtilisateurVM entries whose bound user is one of its
                    // members.
                    if (!uGVM.IsGroupeBase && !(uBVM is UtilisateurVM uVM && uGVM.ObjetBinded.Contains(uVM.ObjetBinded)))
                    {
                        continue;
                    }
                    RemoveAutorisationCascade(uBVM);
                }
            }
        }

        /// <summary>
        /// A change on a node can alter what the ancestors display, so the same user is invalidated
        /// from this node up to the root.
        /// </summary>
        protected virtual void MettreAJourLigneEtParents(IUtilisateurBaseVM utilisateurBaseVM)
        {
            MettreAJourLigne(utilisateurBaseVM.ToEnumerable());
            _Parent?.MettreAJourLigneEtParents(utilisateurBaseVM);
        }

        /// <summary>
        /// Returns the cached value or computes and stores it. For example, a second call for the
        /// same user does not call InnerGetAutorisation until MettreAJourLigne removes the entry.
        /// </summary>
        public EnumAutorisation GetAutorisation(IUtilisateurBaseVM utilisateurBase)
        {
            if (autorisationsCache.TryGetValue(utilisateurBase, out EnumAutorisation autorisation))
            {
                return autorisation;
            }

            autorisation = InnerGetAutorisation(utilisateurBase);
            autorisationsCache.Add(utilisateurBase, autorisation);
            return autorisation;
        }

        /// <summary>
        /// Only a UtilisateurVM can be an admin; any other kind of column, such as a group, gives
        /// false.
        /// </summary>
        protected bool IsUtilisateurAdmin(IUtilisateurBaseVM utilisateurBase)
        {
            if (utilisateurBase is UtilisateurVM uBase)
            {
                return _GestionUtilisateurs.IsUtilisateurAdmin(uBase.ObjetBinded);
            }
            return false;
        }
        /// <summary>
        /// Default is unlocked. When a subclass returns true, the command cannot run for that
        /// column and ToolTipElement may show the origin of a group's authorization.
        /// </summary>
        public virtual bool IsElementVerrouiled(IUtilisateurBaseVM utilisateurBase)
        {
            return false;
        }
        /// <summary>
        /// Entry point for a click on a user column. If CanCheckChanged refuses, the message is
        /// shown and nothing changes.
        /// </summary>
        public virtual void CheckChanged(IUtilisateurBaseVM utilisateurBase)
        {
            RetourAvecErreur retour = CanCheckChanged(utilisateurBase);
            if (!retour.IsOperationReussie) { 
                Prompt.ShowInformation(retour.MessageErreur);
                return;
            }

            //Si un groupe, alors on ne peut pas autoriser + interdire.
            EnumAutorisation oldValue = GetAutorisation(utilisateurBase);
            bool isGroupeBase = utilisateurBase.IsGroupeBase;
            // A plain user or group without an override on this node is treated as having nothing
            // set, so the cycle starts from RienFaire rather than from an inherited value.
            if (!isGroupeBase && !IsSurcharge(utilisateurBase))
            {
                oldValue = EnumAutorisation.RienFaire;
            }
            EnumAutorisation newValue = GetAutorisationSuivante(oldValue);
            // Only base groups get warnings. One is shown when going from RienFaire, when leaving
            // Autorised for anything other than Uninitialized, or when starting from
            // Uninitialized. The change is applied in every case.
            if ((oldValue.IsIn(EnumAutorisation.Autorised, EnumAutorisation.RienFaire) & isGroupeBase)) { 
                switch (oldValue)
                {
                    case EnumAutorisation.RienFaire:
                        _AfficherToaster.Invoke(Traduction.rs_TitreToasterWarning, Traduction.rs_AutoriserDroitGroupeBase);
                        break;
                    case EnumAutorisation.Autorised:
                        if (newValue != EnumAutorisation.Uninitialized)
                        {
                            _AfficherToaster.Invoke(Traduction.rs_TitreToasterWarning, Traduction.rs_InterdireDroitGroupeBase);
                        }
                        break;
                }
            } else if (oldValue == EnumAutorisation.Uninitialized & isGroupeBase)
            {
                _AfficherToaster.Invoke(Traduction.rs_TitreToasterWarning, Traduction.rs_InterdireDroitGroupeBase);
            }
            // The constructor snapshots the current values of all descendants before the manager
            // receives the action.
            AutorisationChangeAction autorisation = new AutorisationChangeAction(this, utilisateurBase, oldValue, newValue, _CountersOwner);
            _UndoRedoManager.AjouterEtDo(autorisation);
        }

        /// <summary>
        /// Yields this node first, then each ancestor up to the root. NomDelivery reverses this, so
        /// a root "A", a child "B" and this node "C" give "A - B - C".
        /// </summary>
        public IEnumerable<ElementAvecAutorisationsBaseVM> EnumererParents()
        {
            yield return this;
            ElementAvecAutorisationsBaseVM parent = _Parent;
            while (parent != null)
            {
                yield return parent;
                parent = parent._Parent;
            }
        }

        /// <summary>
        /// Refuses changes for users who are admins and for admin groups, with a translated message
        /// naming the user or group. Otherwise it reports success.
        /// </summary>
        public virtual RetourAvecErreur CanCheckChanged(IUtilisateurBaseVM utilisateurBase)
        {
            //Si un membre de l'équipe administrateur projet, alors on ne peut pas modifier.
            if (utilisateurBase.UtilisateurDeBase is Utilisateur u && _GestionUtilisateurs.IsUtilisateurAdmin(u))
            {
                string messageErreur = string.Format(Traduction.rs_UtilisateurXEstAdministrateurProjetAutorisationsNonModifiables, GestionUtilisateursHelper.GetNomAffichedModulable(u.Login, u.NomUtilisateur, u.Prenom, true, false));
                return new RetourAvecErreur(false, messageErreur, null, false, null);
            }

            //On ne peut pas modifier les droits des groupes administrateurs.
            if (utilisateurBase.UtilisateurDeBase is UtilisateurGroupe ug && ug.IsGroupeAdmin)
            {
                string messageErreur = string.Format(Traduction.rs_AutorisationsGroupeXNePeuventPasEtreModifiees, utilisateurBase.Nom);
                return new RetourAvecErreur(false, messageErreur, null, false, null);
            }
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Overridable so that a subclass can use a different cycle of values.
        /// </summary>
        protected virtual EnumAutorisation GetAutorisationSuivante(EnumAutorisation oldValue)
        {
            return EnumAutorisationHelper.GetAutorisationSuivanteLight(oldValue);
        }

        /// <summary>
        /// Decides which storage operation a change needs. getAutorisation(false) gives the current
        /// authorization; null means none, which gives Ajout unless the new value is RienFaire. An
        /// inherited one (level other than 0) always gives Ajout, adding an entry in front of it. A
        /// direct one (level 0) is compared with getAutorisation(true).
        /// </summary>
        protected EnumActionAutorisation InterneCheckChanged<T>(IUtilisateurBaseVM utilisateurBaseVM, EnumAutorisation newValue, Func<bool, AutorisationBase<T>> getAutorisation)
        {
            AutorisationBase<T> temp = getAutorisation(false);
            if (temp != null)
            {
                if (temp.Heritage.GetNiveauHeritage() == 0)
                {
                    AutorisationBase<T> exist = getAutorisation(true);
                    // Example: with an override and newValue RienFaire, an unlocked existing entry
                    // gives Suppression and a locked one gives Modification. Without an override
                    // on a non-base group, RienFaire drops to the final RienFaire.
                    if (IsSurcharge(utilisateurBaseVM) || utilisateurBaseVM.IsGroupeBase) //Si suppréssion et que on est directement sur l'élément, alors on supprime.
                    {
                        if (newValue == EnumAutorisation.RienFaire)
                        {
                            if (exist.Heritage.IsItemVerrouilled) //Si l'autorisation est gérée ailleurs, alors on modifie
                            {
                                return EnumActionAutorisation.Modification;
                            }
                            return EnumActionAutorisation.Suppression; //Sinon comme cela vient de l'élément on supprime.
                        }
                    }
                    if (newValue != EnumAutorisation.RienFaire)
                    {
                        // A locked entry that already holds the requested value needs no local
                        // copy, so the local one is deleted.
                        if (exist.Heritage.IsItemVerrouilled && exist.Autorised == newValue) //Si l'autorisation est gérée ailleurs, et que l'autorisation en cours est du même type
                        {
                            return EnumActionAutorisation.Suppression;
                        }
                        return EnumActionAutorisation.Modification;
                    }
                }
                else //Dans les cas où existant, on ajoute systématiquement devant une autorisation qui provient des parents.
                {
                    return EnumActionAutorisation.Ajout;
                }
            }
            else if (newValue != EnumAutorisation.RienFaire)
            {
                // Nothing exists yet, so any real value is added.
                return EnumActionAutorisation.Ajout;
            }
            return EnumActionAutorisation.RienFaire;
        }

        /// <summary>
        /// Hook called each time IsOuvert is set to true; empty by default.
        /// </summary>
        protected virtual void OuvrirItem()
        {

        }

        /// <summary>
        /// Yields one sub-action per child, using the child's current value as the old value. For a
        /// group, the child's cached member users and the cached groups that contain this group get
        /// their own actions. The group itself gets an action only when none of those were found; a
        /// plain user always gets one.
        /// </summary>
        private IEnumerable<UndoRedoBase> BuildChangeActions(IUtilisateurBaseVM utilisateurBaseVM, EnumAutorisation newValue)
        {
            foreach (ElementAvecAutorisationsBaseVM efille in ListeEnfants)
            {
                int astep = 0;
                if (utilisateurBaseVM is UtilisateurGroupeVM uGVM)
                {
                    //Lorsqu'un groupe est modifié, on parcourt les autorisations des enfants concernant les membres du groupe.
                    foreach (IUtilisateurBaseVM item in efille.autorisationsCache.Keys.Where(
                        a => a is UtilisateurVM uvm && uGVM.ObjetBinded.Contains(uvm.ObjetBinded) ||
                            a is UtilisateurGroupeVM uGVM2 && uGVM2.ObjetBinded.Contains(uGVM.ObjetBinded) && uGVM != uGVM2
                        ).ToList()
                    )
                    {
                        yield return new AutorisationChangeAction(efille, item, efille.GetAutorisation(item), newValue, _CountersOwner);
                        astep++;
                    }
                }
                if (astep == 0) {
                    //L'ancienne autorisation de l'action fille est l'existant actuel.
                    yield return new AutorisationChangeAction(efille, utilisateurBaseVM, efille.GetAutorisation(utilisateurBaseVM), newValue, _CountersOwner);
                }
            }
        }

        private void OnChangeAutorisation(ColonneAutorisationVM colonne)
        {
            CheckChanged(colonne.UtilisateurBaseVm);
        }
        /// <summary>
        /// Disables the command for a null column and for users for whom this element is locked.
        /// </summary>
        private bool CanChangeAutorisation(ColonneAutorisationVM colonne)
        {
            return colonne != null && !IsElementVerrouiled(colonne.UtilisateurBaseVm);
        }
        public string ToolTipElement(ColonneAutorisationVM colonne)
        {
            // Returns empty text unless the column is a group and the element is locked for it.
            // The text then names the extension that provides the authorization.
            if (!(colonne?.UtilisateurBaseVm.UtilisateurDeBase is UtilisateurGroupe ug))
            {
                return string.Empty;
            }

            if (!IsElementVerrouiled(colonne.UtilisateurBaseVm))
            {
                return string.Empty;
            }
            return string.Format(Traduction.rs_AutorisationProvenantDeLExtension0, ug.InfoExtension.NomExtension);
        }
        #region IGroup

        /// <summary>
        /// Exposes the tree to the generic group interfaces without extra copies of the parent or
        /// children.
        /// </summary>
        IMyGroupe IMyComposite.Parent => _Parent;
        IList IMyGroupe.Liste => ListeEnfants;

        #endregion
        #region Command
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand ChangerAutorisationCommand => changerAutorisationCommand ?? (changerAutorisationCommand = new DelegateCommand<ColonneAutorisationVM>(OnChangeAutorisation, CanChangeAutorisation, false));
        #endregion

        //Pour les traces.
        public string NomDelivery => string.Join(" - ", EnumererParents().Reverse().Select(a => a.Nom));

        /// <summary>
        /// Label shown for the undo and redo entries. Subclasses can give a more specific text.
        /// </summary>
        protected virtual string GetLibelleUndoRedo()
        {
            return Traduction.rs_ModificationDesAutorisations;
        }
        /// <summary>
        /// One authorization change on one node for one user. Its sub-actions cover the same change
        /// on descendants.
        /// </summary>
        private sealed class AutorisationChangeAction : UndoRedoBase
        {
            private readonly ElementAvecAutorisationsBaseVM Owner;
            private readonly IUtilisateurBaseVM UtilisateurBaseVM;
            private readonly EnumAutorisation NewValue;
            private readonly ISurchargesCountersOwner CountersOwner;
            private readonly EnumAutorisation OldValue;

            /// <summary>
            /// Building the sub-actions creates further AutorisationChangeActions, so the whole
            /// subtree below the owner is captured recursively when the action is constructed.
            /// </summary>
            public AutorisationChangeAction(ElementAvecAutorisationsBaseVM owner, IUtilisateurBaseVM utilisateurBaseVM, EnumAutorisation oldValue, EnumAutorisation newValue, ISurchargesCountersOwner countersOwner)
            {
                Owner = owner;
                UtilisateurBaseVM = utilisateurBaseVM;
                NewValue = newValue;
                CountersOwner = countersOwner;
                OldValue = oldValue;

                //Traiter la propagation sur les dépendances.
                foreach (UndoRedoBase veFille in owner.BuildChangeActions(utilisateurBaseVM, newValue))
                {
                    AddSousAction(veFille);
                }
            }

            /// <summary>
            /// Writes the new value, clears the cached rows up to the root, then recounts
            /// overrides. Invalidation must follow the write, or the rows would keep showing stale
            /// cached values.
            /// </summary>
            protected override void InternalDo()
            {
                Owner.InterneCheckChanged(UtilisateurBaseVM, NewValue);
                Owner.MettreAJourLigneEtParents(UtilisateurBaseVM);
                CountersOwner.MettreAJourCompteursSurcharges();
            }

            /// <summary>
            /// Mirrors Do with the old value captured at construction.
            /// </summary>
            protected override void InternalUnDo()
            {
                Owner.InterneCheckChanged(UtilisateurBaseVM, OldValue);
                Owner.MettreAJourLigneEtParents(UtilisateurBaseVM);
                CountersOwner.MettreAJourCompteursSurcharges();
            }

            /// <summary>
            /// Every change is kept as useful, even when the old and new values are equal.
            /// </summary>
            protected override bool InternalIsUtile()
            {
                return true;
            }

            public override string GetLibelle()
            {
                return Owner.GetLibelleUndoRedo();
            }
        }
    }
}
