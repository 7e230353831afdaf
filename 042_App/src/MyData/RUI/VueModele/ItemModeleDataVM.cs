/*
 * Wraps one data model (ObjetBinded) as a view model for the project tree, exposing its properties
 * to binding and raising change notifications through property names cached in static fields. The
 * constructor fills in the project context, undo manager and parent. It then wires a filter-change
 * handler to a FieldReferenceIndex and registers a SQL table-name rule in Regles, an API-type rule
 * for file models, and an obsolescence rule in Avertissements. An editor view model is built
 * lazily by model type in GetOrCreateConstructionModele, which adds that editor's own rules. The
 * remaining members cover collaborative locking through the project's lock manager, search
 * matching on the name or on rule validity, and equality by Identifiant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MyCore.FW.Helper;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.FW.Diagnostics;
using MyKernel.BI.Persistance.Classe;
using GalroVik.RUI.Composant.ModaleDialogue.Classe;
using GalroVik.RUI.Composant.ModaleDialogue.Interface;
using GalroVik.RUI.Extension;
using MyKernel.FW.Extension;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.UndoRedoFramework.Actions;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo.UndoRedoFramework;
using MyKernel.BI.Managers;
using MyData.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;

using MyKernel.BI.BI.MyEnum;


namespace MyData.RUI.VueModele
{
    [System.Diagnostics.DebuggerDisplay("NomComplet = {NomComplet}")]
    public partial class ItemModeleDataVM : ModeleExecutionETLVM, IItemProjetVM<Modele>, IEquatable<ItemModeleDataVM>
    {
        #region Implémentation de IMyCompositeVM

        /// <summary>
        /// Undo/redo manager received from the constructor and handed unchanged to every editor
        /// built in GetOrCreateConstructionModele.
        /// </summary>
        private readonly UndoRedoManager _UndoRedoManager;

        #endregion

        #region Gestion de ResetFiltre
        /// <summary>
        /// Created once in the constructor; OnFiltreChanged and RefreshHierarchy both reach it
        /// through GetReloadHandler.
        /// </summary>
        private FieldReferenceIndex _ResetFiltre;
        /// <summary>
        /// Set to OnFiltreChanged in the constructor and exposed through GetFilterUpdateAction, so
        /// outside code can forward filter updates to this item's field index.
        /// </summary>
        private Action<FiltreBase, EnumActionDeMiseAJour> _EvenementFiltreChanged;
        /// <summary>
        /// SQL table-name rule built in the constructor and added to Regles, so it is re-checked
        /// whenever RegleHelper.Verifier runs over the rules.
        /// </summary>
        private readonly RegleNomTableSql _OptimisationChargementDW;

        /// <summary>
        /// Obsolescence rule registered in Avertissements rather than Regles.
        /// </summary>
        private readonly RegleModeleObsolete _RegleModeleObsolete;


        internal FieldReferenceIndex GetReloadHandler()
        {
            return this._ResetFiltre;
        }
        private void ResetFiltre(FieldReferenceIndex value)
        {
            _ResetFiltre = value;
        }
        
        internal Action<FiltreBase, EnumActionDeMiseAJour> GetFilterUpdateAction()
        {
            return _EvenementFiltreChanged;
        }
        private void SetEvenementFiltreChanged(Action<FiltreBase, EnumActionDeMiseAJour> value)
        {
            _EvenementFiltreChanged = value;
        }

        internal RegleNomTableSql GetEtlSetup()
        {
            return _OptimisationChargementDW;
        }

        internal RegleModeleObsolete GetObsolescenceRule()
        {
            return _RegleModeleObsolete;
        }

        internal IxbeRix.RUI.VueModele.ConstructionModeleDataFriendsVM GetModeleDataFriends()
        {
            return this._ConstructionModeleVM;
        }

        /// <summary>
        /// Forwards the filter and the kind of update to the field reference index, passing this
        /// view model as the target.
        /// </summary>
        private void OnFiltreChanged(FiltreBase filtre, EnumActionDeMiseAJour action)
        {
            GetReloadHandler().AppliquerAModele(this, filtre, action);
        }

        #endregion

        #region Constructeur

        /// <summary>
        /// The base receives a null persistence reader and the project's edition. The index is
        /// assigned before the handler, so any call to OnFiltreChanged already finds a non-null
        /// index. MettreAJourAccesPublic reads ObjetBinded, which the base constructor has bound to
        /// modele.
        /// </summary>
        internal ItemModeleDataVM(Modele modele, ProjetDataDC projetDataDC, UndoRedoManager undoRedoManager, IDossierVM<Dossier> parent, ISelecteur selecteur)
            : base((PersistanceMySystemClientLecture)null, modele, selecteur, projetDataDC.GetEdition())
        {
            _ProjetDataDC = projetDataDC;
            _UndoRedoManager = undoRedoManager;
            Parent = parent;
            MettreAJourAccesPublic();
            ResetFiltre(new FieldReferenceIndex());
            SetEvenementFiltreChanged(OnFiltreChanged);

            // The null-conditional call leaves the data warehouse connection null when the model
            // has no project.
            ConnexionBaseDeDonnee datawarehouse = ((ItemProjetBase)modele).GetProjet()?.GetDatawarehouse();
            // Created before anything reads IsVerrouilledCollaboratif, which dereferences
            // Collaboratif.
            Collaboratif = new ConteneurCollaboratifClientDataVM<Modele>(this, modele);
            // A table name is passed only when the model targets the data warehouse; for other
            // models the rule receives null.
            _OptimisationChargementDW = new RegleNomTableSql(this.ObjetBinded, datawarehouse, ((ItemProjetBase)modele).GetProjet(), this.ObjetBinded.IsDestinationDW ? this.ObjetBinded.ConfigurationETL.GetNomTableSQL() : null);

            // Only file models get the API-type rule; other model types skip it.
            if (modele is ModeleFichier modeleFichier)
                this.Regles.Add(new RegleTypeAPI(modeleFichier));

            this.Regles.Add(GetEtlSetup());
            // Built after the rules above and added to the warnings list, not to Regles.
            _RegleModeleObsolete = new RegleModeleObsolete(this.ObjetBinded);
            this.Avertissements.Add(GetObsolescenceRule());
        }

        #endregion

        #region IsVerrouilleForOthers

        /// <summary>
        /// Set to true by VerrouillerItem after it takes the lock and back to false by
        /// DeverrouillerItem. The setter is private, so only those two methods change it.
        /// </summary>
        private bool _IsVerrouilleForOthers;
        public bool IsVerrouilleForOthers
        {
            get
            {
                return this._IsVerrouilleForOthers;
            }
            private set
            {
                this._IsVerrouilleForOthers = value;
            }
        }

        #endregion

        #region Parent

        /// <summary>
        /// Explicit interface member that returns the same folder as the public Parent property.
        /// </summary>
        GalroVik.FW.Interface.IMyGroupe GalroVik.FW.Interface.IMyComposite.Parent => Parent;

        private IDossierVM<Dossier> _Parent;
        public IDossierVM<Dossier> Parent
        {
            get => _Parent;
            private set => _Parent = value;
        }

        /// <summary>
        /// Public entry point for reassigning the owning folder; the property setter itself stays
        /// private.
        /// </summary>
        public void SetParent(IDossierVM<Dossier> parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Gates IsInEdition, so edit mode cannot be entered or left while the project is
        /// unavailable.
        /// </summary>
        private bool IsProjetAvailable()
        {
            return ProjetDataDC.IsAvailable();
        }

        #endregion

        #region ProjetDataDC

        private readonly ProjetDataDC _ProjetDataDC;

        public ProjetDataDC ProjetDataDC
        {
            get
            {
                return this._ProjetDataDC;
            }
        }

        #endregion

        #region IsAutorisedToDeleteDuplicate

        /// <inheritdoc />
        public bool IsAutorisedToDeleteDuplicate => this.IsHeritageVerrouilled() || this.IsVerrouilled || (this.GetConstructionModele() != null && !DroitChecker.EstAutoriseEdition(this.DroitUtilisateurLogued, null));

        /// <summary>
        /// Reads the lock inherited through the model's extension info;
        /// IsAutorisedToDeleteDuplicate ORs it with the local locks.
        /// </summary>
        internal bool IsHeritageVerrouilled()
        {
            return ((ItemProjetBase) this.ObjetBinded).InfoExtension.Heritage.IsItemVerrouilled;
        }

        #endregion

        #region IsNotFichier

        /// <summary>
        /// Computed on every read from TypeModele, with no stored state and no notification of its
        /// own.
        /// </summary>
        public bool IsNotFichier
        {
            get
            {
                // For Excel or Texte, result becomes true and the negation returns false. For any
                // other type, such as Conso, it returns true.
                EnumTypeModele typeModele = this.TypeModele;
                bool result;
                switch (typeModele)
                {
                    case EnumTypeModele.Excel:
                    case EnumTypeModele.Texte:
                    {
                        result = true;
                        break;
                    }
                    default:
                    {
                        result = false;
                        break;
                    }
                }
                return !result;
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// Each notification name is computed once per type by the reflection helper and reused in
        /// every OnPropertyChanged call.
        /// </summary>
        private static readonly string _DescriptionPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.Description);
        public string Description
        {
            get
            {
                return this.ObjetBinded.Description;
            }
            set 
            {
                // Writes straight through to the bound model, with no equality check, so every
                // assignment raises a notification.
                this.ObjetBinded.Description = value;
                base.OnPropertyChanged(_DescriptionPropertyName);
            }
        }

        #endregion

        #region Type modèle


        private static readonly string _TypeModelePropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.TypeModele);
        public EnumTypeModele TypeModele
        {
            get
            {
                // Read from the model on each access; the only notification for it is raised in
                // MettreAJourIconeModele.
                return this.ObjetBinded.GetTypeModele();
            }
        }

        #endregion
        #region ChargementETL

        
        private static readonly string _ChargementETLPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.ChargementETL);
        public EnumChargementETL ChargementETL
        {
            get
            {
                return this.ObjetBinded.ChargementETL;
            }
            // Internal setter; both names are raised because IsModeleAvecChargementETL is derived
            // from the same model field.
            internal set 
            {
                this.ObjetBinded.ChargementETL = value;

                base.OnPropertyChanged(_ChargementETLPropertyName);
                base.OnPropertyChanged(_IsModeleAvecChargementETLPropertyName);
            }
        }

        #endregion
        #region IsModeleAvecChargementETL


        
        private static readonly string _IsModeleAvecChargementETLPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.IsModeleAvecChargementETL);
        public bool IsModeleAvecChargementETL
        {
            get
            {
                // False only for ModelePoubelle; every other loading mode counts as a model with
                // ETL loading.
                return (this.ObjetBinded.ChargementETL != EnumChargementETL.ModelePoubelle);
            }
        }

        #endregion

        #region IsCharged

        internal bool IsModeleCharged()
        {
	        return this.ObjetBinded.IsCharged;
        }

        #endregion
        #region IsChargedOpacity

        private static readonly string _IsChargedOpacityPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(c => c.IsChargedOpacity);
        public double IsChargedOpacity
        {
            get
            {
                // Returns 0.61 only when the diagnostics flag is on and the model is not loaded.
                // For example, flag on with IsCharged false gives 0.61, and flag off gives 1
                // whatever the load state.
                if (Diagnostics.IsGriserModeleNonCharged && !this.ObjetBinded.IsCharged)
                    return 0.61;

                return 1;
            }
        }
        
        #endregion

        /// <inheritdoc />
        public override void MettreAJourIconeModele()
        {
            // The derived properties below read the model directly, so after the base refresh
            // their names are re-raised by hand to make bindings re-query them.
            base.MettreAJourIconeModele();
            base.OnPropertyChanged(_DescriptionPropertyName);
            base.OnPropertyChanged(_TypeModelePropertyName);
            base.OnPropertyChanged(_ChargementETLPropertyName);
            base.OnPropertyChanged(_IsChargedOpacityPropertyName);
            base.OnPropertyChanged(_IsModifiedName);
            base.OnPropertyChanged(_IsVerrouilledImportName);
            base.OnPropertyChanged(_IsVerrouilledName);
            base.OnPropertyChanged(_IsVerrouilledCollaboratifName);
            // Public access is refreshed and the rules re-verified last, once every other
            // notification has gone out.
            this.MettreAJourAccesPublic();
            RegleHelper.Verifier(this.Regles);
            return;
        }

        #region IsModifié

        private static readonly string _IsModifiedName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(c => c.IsModified);

        /// <inheritdoc />
        public bool IsModified
        {
            get
            {
                return this.ObjetBinded.IsModified;
            }
            set
            {
                // Setting true first tries to take the collaborative lock, then marks the model
                // modified. Setting false only clears the flag and does not release the lock.
                if (value)
                    VerrouillerItem();

                this.ObjetBinded.IsModified = value;

                base.OnPropertyChanged(_IsModifiedName);
            }
        }

        #endregion

        #region Renommer_Modifier_Nom
        private bool _IsInEdition;
        private static readonly string _IsInEditionName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(c => c.IsInEdition);
        public bool IsInEdition
        {
            get { return this._IsInEdition; }
            set
            {
                // When the project is unavailable the assignment is dropped silently, with no
                // notification, so IsInEdition keeps its previous value.
                if (IsProjetAvailable())
                {
                    _IsInEdition = value;
                    base.OnPropertyChanged(_IsInEditionName);
                }
            }
        }

        /// <summary>
        /// Does nothing unless edit mode is on. Otherwise it clears the pending name, so the next
        /// read of NomEnCoursRenommage re-seeds it from Nom, and then leaves edit mode.
        /// </summary>
        internal void CancelRenommage()
        {
            //Effacer Nom en cours de modification
            if (this._IsInEdition)
            {
                _NomEnCoursRenommage = string.Empty;
                IsInEdition = false;
            }
        }

        #endregion

        #region NomEnCoursRenommage
        private string _NomEnCoursRenommage;
        private static readonly string _NomEnCoursRenommagePropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(e => e.NomEnCoursRenommage);
        public string NomEnCoursRenommage
        {
            get
            {
                // Si vide, on initialise le nom en cours de renommage avec le nom en cours
                if(string.IsNullOrWhiteSpace(_NomEnCoursRenommage))
                    _NomEnCoursRenommage = this.Nom;

                // The getter may overwrite the field without raising a notification. For example,
                // a pending value of three spaces is replaced by the current Nom on the next read.
                return _NomEnCoursRenommage;
            }
            set
            {
                // Skips the notification when the value is unchanged.
                if(_NomEnCoursRenommage != value)
                {
                    _NomEnCoursRenommage = value;
                    base.OnPropertyChanged(_NomEnCoursRenommagePropertyName);
                }
            }
        }

        #endregion

        #region IsVerrouilled Local/Global

        private static readonly string _IsVerrouilledName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(e => e.IsVerrouilled);
        /// <summary>
        /// True when either the import lock on the model or the collaborative lock applies.
        /// </summary>
        public bool IsVerrouilled => this.IsVerrouilledImport || this.IsVerrouilledCollaboratif;

        private static readonly string _IsVerrouilledImportName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(e => e.IsVerrouilledImport);
        public bool IsVerrouilledImport => this.ObjetBinded.IsVerrouilled;

        private static readonly string _IsVerrouilledCollaboratifName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(e => e.IsVerrouilledCollaboratif);
        /// <summary>
        /// Collaborative lock holds when the container reports the item as in use or as
        /// collaboratively blocked.
        /// </summary>
        public bool IsVerrouilledCollaboratif => this.Collaboratif.IsUtilised || this.Collaboratif.IsCollaborativelyBlocked();

        #endregion

        #region IsShowWarnings

        /// <summary>
        /// Defaults to true, so warnings show until something turns them off.
        /// </summary>
        private bool _IsShowWarnings = true;
        private static readonly string _IsShowWarningsPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(p => p.IsShowWarnings);
        public bool IsShowWarnings
        {
            get { return this._IsShowWarnings; }
            set
            {
                this._IsShowWarnings = value;

                base.OnPropertyChanged(_IsShowWarningsPropertyName);
            }
        }

        #endregion
        #region ToolTipSiActivie

        /// <summary>
        /// Plain stored value with no change notification.
        /// </summary>
        private string _ToolTipSiActivie;
        public string ToolTipSiActivie
        {
            get { return this._ToolTipSiActivie; }
            set { this._ToolTipSiActivie = value; }
        }
        #endregion

        #region IsShowModification

        private bool _IsShowModification = true;
        private static readonly string _IsShowModificationPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(p => p.IsShowModification);
        public bool IsShowModification
        {
            get { return this._IsShowModification; }
            set
            {
                this._IsShowModification = value;

                base.OnPropertyChanged(_IsShowModificationPropertyName);
            }
        }

        #endregion
        #region DroitUtilisateurLogued

        /// <summary>
        /// No notification is raised. VerrouillerItem and IsAutorisedToDeleteDuplicate read this
        /// value through DroitChecker.EstAutoriseEdition.
        /// </summary>
        private EnumDroit _DroitUtilisateurLogued;
        public EnumDroit DroitUtilisateurLogued
        {
            get { return this._DroitUtilisateurLogued; }
            set { this._DroitUtilisateurLogued = value; }
        }
        #endregion
        #region Droit

        public Droit Droit
        {
            get
            {
                return ((ItemProjetBase) this.ObjetBinded).Droit;
            }
        }

        #endregion

        #region IsAccesPublic

        private EnumDroit _AccesPublic;
        private static readonly string _IsAccesPublicPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(c => c.AccesPublic);
        public EnumDroit AccesPublic
        {
            get { return this._AccesPublic; }
            set
            {
                this._AccesPublic = value; 
                base.OnPropertyChanged(_IsAccesPublicPropertyName);
            }
        }

        public void MettreAJourAccesPublic()
        {
            // Copies the public access right from the model's Droit through the notifying setter,
            // then also raises the visibility notification.
            AccesPublic = ((ItemProjetBase) this.ObjetBinded).Droit.AccesPublic;
            base.OnPropertyChanged(_IsVisibleName);
        }

        #endregion

        #region NomExtension

        private string _NomExtension = string.Empty;
        private static readonly string _NomExtensionPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(c => c.NomExtension);
        /// <summary>
        /// The getter reads the name from the model's extension info, not from the backing field.
        /// </summary>
        public string NomExtension
        {
            get
            {
                return ((ItemProjetBase) this.ObjetBinded).InfoExtension.NomExtension;
            }
            set
            {
                _NomExtension = value;
                base.OnPropertyChanged(_NomExtensionPropertyName);
            }
        }

        #endregion

        #region IsInvisible
        private static readonly string _IsInvisiblePropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(e => e.IsInvisible);
        public bool IsInvisible
        {
            get
            {
                // Invisible only when the model is obsolete and no published folder contains it.
                // An obsolete model inside a published folder stays visible.
                return this.ObjetBinded.Obsolescence.IsObsolete && !ProjetDataDC.DossiersPublied.Any(d => d.ObjetBinded.Modeles.Contains(ObjetBinded));
            }
        }
        
        /// <summary>
        /// IsInvisible is computed, so code that changes obsolescence or the published folders must
        /// call this to refresh bindings.
        /// </summary>
        internal void NotifyInvisibleChanged()
        {
            base.OnPropertyChanged(_IsInvisiblePropertyName);
        }
        #endregion

        #region Collaboratif

        private ConteneurCollaboratifClientDataVM<Modele> _Collaboratif;
        private static readonly string _CollaboratifPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.Collaboratif);
        public ConteneurCollaboratifClientDataVM<Modele> Collaboratif
        {
            get => _Collaboratif;
            // Private setter, assigned only in the constructor.
            private set
            {
                _Collaboratif = value;
                base.OnPropertyChanged(_CollaboratifPropertyName);
            }
        }

        #endregion
        #region IsCheckedForEtl

        /// <summary>
        /// Nullable, so null is kept as a value of its own, distinct from true and false.
        /// </summary>
        private bool? _IsCheckedForEtl;
        private static readonly string _IsCheckedForEtlPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreAvecAjout(d => d.IsCheckedForEtl);

        /// <inheritdoc />
        public bool? IsCheckedForEtl
        {
            get
            {
                return _IsCheckedForEtl;
            }
            set
            {
                _IsCheckedForEtl = value;
                base.OnPropertyChanged(_IsCheckedForEtlPropertyName);
            }
        }

        #endregion

        #region ConstructionModele

        /// <summary>
        /// The 'as' casts return null when the current editor is of another type or has not been
        /// built yet.
        /// </summary>
        internal ConstructionModeleVM GetConstructionModele()
            => this._ConstructionModeleVM as ConstructionModeleVM;

        internal ConstructionModeleConsoVM GetDtConstructionModele()
            => this._ConstructionModeleVM as ConstructionModeleConsoVM;

        /// <summary>
        /// Builds the editor when forced or when none exists. Loading optimisation is switched on
        /// for the build only if it was off before, and switched back off afterwards, so the
        /// model's prior state is kept.
        /// </summary>
        internal ConstructionModeleVM GetOrCreateConstructionModele(bool forcer)
        {
            if (forcer || this._ConstructionModeleVM == null)
            {
                bool isAlreadyOdinized = ObjetBinded.IsOptimisationChargementActived;
                if (!isAlreadyOdinized)
                    ObjetBinded.ActiverOptimisationChargement();

                // Conso, Simple and Rest each get a dedicated editor. Every other type, such as
                // Excel or Texte, gets the file editor.
                switch (TypeModele)
                {
                    case EnumTypeModele.Conso:
                        this._ConstructionModeleVM = new ConstructionModeleConsoVM(this, ObjetBinded, ProjetDataDC, _UndoRedoManager);
                        break;
                    case EnumTypeModele.Simple:
                        this._ConstructionModeleVM = new ConstructionModeleVM(this, ObjetBinded, ProjetDataDC, _UndoRedoManager);
                        break;
                    case EnumTypeModele.Rest:
                        this._ConstructionModeleVM = new DestinationConstructionVM(this, ObjetBinded, ProjetDataDC, _UndoRedoManager);
                        break;
                    default:
                        this._ConstructionModeleVM = new FileModelConstructionVM(this, ObjetBinded, ProjetDataDC, _UndoRedoManager);
                        break;
                }

                // The model's verification rule and its obsolete fields warning are registered only when the built
                // editor is a ConstructionModeleVM.
                if (GetConstructionModele() != null)
                {
                    // The verifier rule goes into Regles and the obsolete-field rule into
                    // Avertissements, alongside the ones added by the constructor.
                    this.Regles.Add(GetConstructionModele().GetRegleVerifier());
                    this.Avertissements.Add(GetConstructionModele().GetRegleChampObsolete());
                }
                if (!isAlreadyOdinized)
                    ObjetBinded.DesactiverOptimisationChargement();
            }

            // Returns the stored editor, whether it was just built or already existed.
            return (ConstructionModeleVM)this._ConstructionModeleVM;
        }

        /// <inheritdoc />
        public override void CreerConstructionModele(bool forcer = false)
        {
	        // Override that discards the returned editor; callers needing it use
	        // GetOrCreateConstructionModele.
	        this.GetOrCreateConstructionModele(forcer);
        }

        internal bool HasConstructionModele()
        {
	        return this._ConstructionModeleVM != null;
        }
        
        #endregion
        
        /// <summary>
        /// Clearing the editor makes the next GetOrCreateConstructionModele call rebuild it.
        /// </summary>
        internal void ResetConstructionModele()
        {
            _ConstructionModeleVM = null;

            // The empty property pattern matches any non-null result, so only the first
            // FileVerificationRule found is removed from Regles.
            if (Regles.OfType<FileVerificationRule>().FirstOrDefault() is{} constructionModeleRule)
                Regles.Remove(constructionModeleRule);
        }
        
        internal void RefreshHierarchy()
        {
            // Re-applies the field reference index to the bound model, passing the project's
            // GetFieldReferenceIndex method as a delegate.
            GetReloadHandler().AppliquerAModele(ObjetBinded, ProjetDataDC.GetFieldReferenceIndex);
        }

        #region Déverrouillage


        /// <inheritdoc />
        public void VerrouillerItem()
        {
            // Verrouiller
            if (
                this.ProjetDataDC.GetUtilisateurLoggedVM().UtilisateurLogged != null &&
                IsVerrouilleForOthers == false &&
                this.IsVerrouilledCollaboratif == false &&
                DroitChecker.EstAutoriseEdition(DroitUtilisateurLogued, null)
                )
            {
                // Verrouiler
                ProjetDataDC.GetVerrousManager().VerrouillerItem(ObjetBinded);
                // Reached only when a user is logged in, this view model does not already hold the
                // lock, the item is not collaboratively locked, and the user has edit rights. The
                // current user is recorded as modifier, and the flag below makes repeated calls
                // no-ops.
                Collaboratif.SetModificateur(ProjetDataDC.GetUtilisateurCourant());
                IsVerrouilleForOthers = true;
            }
        }

        /// <inheritdoc />
        public void DeverrouillerItem()
        {
            // Déverrouiller
            if (IsVerrouilleForOthers == false || this.IsVerrouilledCollaboratif)
                return;

            // Reached only when this view model holds the lock and the item is not collaboratively
            // locked; otherwise the method returns without releasing anything.
            ProjetDataDC.GetVerrousManager().DeverrouillerItem(ObjetBinded);
            IsVerrouilleForOthers = false;
        }

        #endregion

        #region ItemProjetType

        public EnumItemProjetType ItemProjetType => ObjetBinded.ItemProjetType;

        #endregion

        /// <summary>
        /// IsVerrouilled is raised after the two properties it is computed from.
        /// </summary>
        public void MettreAJourVerrouillage()
        {
            base.OnPropertyChanged(_IsVerrouilledImportName);
            base.OnPropertyChanged(_IsVerrouilledCollaboratifName);
            base.OnPropertyChanged(_IsVerrouilledName);
        }

        #region Recherche

        #region Implémentation de IElementBringIntoView

        /// <inheritdoc />
        IElementBringIntoView IElementBringIntoView.ParentBringIntoView => this.Parent;

        #endregion

        #region Implémentation de IElementArborescentRecherchable

        /// <inheritdoc />
        public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => new List<IElementArborscentRecherchable>();

        /// <inheritdoc />
        bool IElementBringIntoView.IsExpanded
        {
            // Setter only: expanding the item from a search maps onto IsOuvert.
            set 
            { 
                this.IsOuvert = value;
            }
        }

        #endregion

        #region Trouved

        /// <summary>
        /// Defaults to true so every item shows before any search runs; the setter raises a
        /// notification only on an actual change.
        /// </summary>
        private bool _IsTrouved = true;
        private static readonly string _IsTrouvedPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreSansAjout(d => d.IsTrouved);
        public bool IsTrouved
        {
            get => this._IsTrouved;
            set
            {
                if (this._IsTrouved != value)
                {
                    this._IsTrouved = value;
                    base.OnPropertyChanged(_IsTrouvedPropertyName);
                }
            }
        }

        /// <summary>
        /// Same pattern as IsTrouved, also defaulting to true and notifying only on change.
        /// </summary>
        private bool _IsTrouvedOuEnfantIsTrouved = true;
        private static readonly string _IsTrouvedOuEnfantIsTrouvedPropertyName = ReflexionHelper<ItemModeleDataVM>.GetNomMembreSansAjout(d => d.IsTrouvedOuEnfantIsTrouved);
        public bool IsTrouvedOuEnfantIsTrouved
        {
            get => this._IsTrouvedOuEnfantIsTrouved;
            set
            {
                if (this._IsTrouvedOuEnfantIsTrouved != value)
                {
                    this._IsTrouvedOuEnfantIsTrouved = value;
                    base.OnPropertyChanged(_IsTrouvedOuEnfantIsTrouvedPropertyName);
                }
            }
        }

        #endregion

        /// <inheritdoc />
        public bool IsMatchRecherche(string valeurRecherched, bool isRechercherGroupe = false)
        {
            // When the show-invalid-models option is on and an editor exists, a match means the
            // verifier rule is not respected, and the search text is ignored.
            if (this.GetConstructionModele() != null && ProjetDataDC.ListeSourceItemsProjet.IsAfficherModelesInvalides)
                return !this.GetConstructionModele().GetRegleVerifier().IsRespected;

            // Empty or whitespace-only search text matches every item.
            if (string.IsNullOrWhiteSpace(valeurRecherched))
                return true;

            // Case-insensitive substring test on the name; for example, "nord" matches
            // "Ventes_Nord".
            return this.Nom.Contains(valeurRecherched, StringComparison.OrdinalIgnoreCase);
        }        

        #endregion

        #region Implémentation de IEquatable

        /// <inheritdoc />
        public bool Equals(ItemModeleDataVM? other)
        {
            // Two instances are equal when they are the same object or their Identifiant values
            // are equal.
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Equals(this.Identifiant, other.Identifiant);
        }

        public override bool Equals(object? obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a derived type never equals a
            // base instance here.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ItemModeleDataVM) obj);
        }

        public override int GetHashCode()
        {
            // Hashes only Identifiant, matching Equals, so equal items land in the same hash
            // bucket.
            return HashCode.Combine(this.Identifiant);
        }

        #endregion

        #region Implémentation de IItemProjetVM

        /// <inheritdoc />
        void IItemProjetVM.SetNom(string nom)
        {
            // Explicit interface member forwarding to the class's own SetNom.
            this.SetNom(nom);
        }

        /// <inheritdoc />
        string MyKernel.BI.BI.Interface.INom.Nom => base.Nom;

        #endregion
    }
}
