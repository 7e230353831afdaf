/*
 * Base node of a tree of running-task rows. Each node holds the Jeton describing who launched the
 * task, its start time, its name and its progress state, and it adds itself to its parent group's
 * list on construction. Derived types supply the task type, whether the task can be stopped, and
 * the ArreterExecute body that the lazily built ArreterCommand invokes. Indentation is computed by
 * walking the parent chain, and visibility is pushed down from groups through ApplyVisibility.
 * SetEtatProgression updates the state and refreshes its displayed label.
 */
using System;
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    #region classe

    public abstract class TacheEnCoursBaseVM: VueModeleBase, IMyComposite<TacheEnCoursBaseVM,
            TacheEnCoursGroupeBaseVM, System.Collections.ObjectModel.ObservableCollection<TacheEnCoursBaseVM>>, IMyComposite
    {
        /// <summary>
        /// Supplies the project, user, machine, session and product shown on the row; those getters
        /// dereference it without a null check.
        /// </summary>
        protected readonly Jeton _Jeton;
        /// <summary>
        /// Kept for derived classes to cancel or query the task they represent.
        /// </summary>
        protected readonly ServiceEcouteurProgrammationClient _ServiceProgrammation;
        
        #region Abstaction

        public abstract string TypeTache { get; }

        public abstract bool CanArreter { get; }
        #endregion

        #region Champs
    
        private EnumEtatProgression _EtatProgression;
        private string _NomTache;
        private static readonly string NomTacheName = ReflexionHelper<TacheEnCoursBaseVM>.GetNomMembreAvecAjout(x => x.NomTache);
        private DateTime _DebutTache;
        private static readonly string DebutTacheName = ReflexionHelper<TacheEnCoursBaseVM>.GetNomMembreAvecAjout(x => x.DebutTache);
        private static readonly string EtatProgressionLibelleName = ReflexionHelper<TacheEnCoursBaseVM>.GetNomMembreAvecAjout(x => x.EtatProgressionLibelle);
        private bool _IsExpanded;
        private static readonly string _IsExpandedName = ReflexionHelper<TacheEnCoursBaseVM>.GetNomMembreAvecAjout(x => x.IsExpanded);
        private bool _IsVisible;
        private static readonly string _IsVisbleName = ReflexionHelper<TacheEnCoursBaseVM>.GetNomMembreAvecAjout(x => x.IsVisible);

        private ICommand _ArreterCommand;

        private readonly  TacheEnCoursGroupeBaseVM _Parent;

        #endregion
        #region Constructeur

        protected TacheEnCoursBaseVM(Jeton jeton, DateTime dateExecution, string nomTache, TacheEnCoursGroupeBaseVM parent, EnumEtatProgression progression, ServiceEcouteurProgrammationClient serviceProgrammation)
        {
            _Jeton = jeton;
            _ServiceProgrammation = serviceProgrammation;
            DebutTache = dateExecution;
            NomTache = nomTache;
            // Assigned to the field directly, so no notification is raised during construction.
            _EtatProgression = progression;
            _Parent = parent;

            // Registers in the parent before any derived constructor body runs; a top-level node
            // passes a null parent and is added nowhere.
            parent?.Liste.Add(this);
            // For a group node this calls the group's override before the group has created its
            // _Liste, which is why that override guards against a null Liste.
            IsExpanded = true;
            IsVisible = true;
        }

        #endregion

        #region Interface

        public string NomTache
        {
            get => _NomTache;
            set
            {
                _NomTache = value;
                OnPropertyChanged(NomTacheName);
            }
        }

        public DateTime DebutTache
        {
            get => _DebutTache;
            set
            {
                _DebutTache = value;
                OnPropertyChanged(DebutTacheName);
            }
        }

        /// <summary>The start, sortable as text.</summary>
        public string DateDebutAsString => DebutTache.ToString("s");

        public string NomProjet => _Jeton.NomProjet;
        public string NomUtilisateur => _Jeton.NomUtilisateur;

        /// <summary>
        /// Produces "&lt;user&gt; &lt;rs_Machine&gt; : &lt;machine&gt;[&lt;rs_Session&gt; :
        /// &lt;session&gt;]", with both labels taken from the translation resources.
        /// </summary>
        public string NomUtilisateurComplet => _Jeton.NomUtilisateur + " " + Traduction.rs_Machine + " : " + _Jeton.Machine + "[" + Traduction.rs_Session + " : " + _Jeton.Session + "]";

        public string ProduitSource => Editeur.GetLibelle(_Jeton.Produit);

        public virtual bool IsGroupe => false;

        public string EtatProgressionLibelle => _EtatProgression.GetLibelle();

        public virtual bool IsExpanded
        {
            get => _IsExpanded;
            set {
                _IsExpanded = value;
                OnPropertyChanged(_IsExpandedName);
            }
        }

        public bool IsVisible
        {
            get => _IsVisible;
            set {
                _IsVisible = value;
                    OnPropertyChanged(_IsVisbleName);
            }
        }

        /// <summary>
        /// Gives 20 units per ancestor: a top-level row gets 0, its child 20 and a grandchild 40.
        /// </summary>
        public int Niveau => NiveauP() * 20;

        private int NiveauP()
        {

            // Recurses once per ancestor until it reaches a node without a parent.
            return _Parent != null ? _Parent.NiveauP() + 1 : 0;
        }
        #endregion

        internal void SetEtatProgression(EnumEtatProgression encours)
        {
            _EtatProgression = encours;

            // Only the label is notified, because the raw state has no public property.
            OnPropertyChanged(EtatProgressionLibelleName);
        }

        #region Commandes
        /// <summary>
        /// Created on first access and then reused for the life of the row.
        /// </summary>
        public ICommand ArreterCommand => _ArreterCommand ??= new DelegateCommand(ArreterExecute);

        /// <summary>
        /// Empty by default, so the command does nothing for task kinds that do not override it.
        /// </summary>
        protected virtual void ArreterExecute()
        {
        }
        #endregion

        IMyGroupe IMyComposite.Parent => Parent;

        public TacheEnCoursGroupeBaseVM Parent => _Parent;

        /// <summary>
        /// A leaf only changes its own IsVisible; groups override this to cascade the value to
        /// their children.
        /// </summary>
        internal virtual void ApplyVisibility(bool newValue)
        {
            IsVisible = newValue;
        }
    }
    #endregion
}
