using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Observable list of the view models of a model list: it fills itself through Convertir and writes
    /// every insertion, removal and move back to the model list.
    /// </summary>
    public abstract class MyObservableVueModeleCollectionSimpleBase<U, T> : MyObservableCollectionSimple<U>
    {
        private readonly IList<T> _ListeSource;
        private bool _IsPeuplement;

        protected MyObservableVueModeleCollectionSimpleBase(IList<T> listeSource)
        {
            _ListeSource = listeSource;
        }

        public abstract U Convertir(T objet);

        /// <summary>Whether an object of the model list gets a view model.</summary>
        protected virtual bool IsVisible(T objet) => true;

        public void PeuplerCollection()
        {
            _IsPeuplement = true;
            try
            {
                Clear();
                foreach (T objet in _ListeSource.Where(IsVisible))
                    Add(Convertir(objet));
            }
            finally
            {
                _IsPeuplement = false;
            }
        }

        private static T Objet(U vm) => ((IVueModeleBase<T>)vm!).ObjetBinded;

        private int IndexSource(int index) => index < Count ? _ListeSource.IndexOf(Objet(this[index])) : _ListeSource.Count;

        protected override void InsertItem(int index, U item)
        {
            if (!_IsPeuplement && !_ListeSource.Contains(Objet(item)))
                _ListeSource.Insert(IndexSource(index), Objet(item));
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (!_IsPeuplement)
                _ListeSource.Remove(Objet(this[index]));
            base.RemoveItem(index);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            T objet = Objet(this[oldIndex]);
            int cible = _ListeSource.IndexOf(Objet(this[newIndex]));
            _ListeSource.Remove(objet);
            _ListeSource.Insert(cible, objet);
            base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            if (!_IsPeuplement)
                foreach (U vm in this)
                    _ListeSource.Remove(Objet(vm));
            base.ClearItems();
        }
    }

    /// <summary>
    /// The criteria and sub-groups of a filter group, as view models.
    /// </summary>
    public sealed class MyObservableFiltreBaseCollection : MyObservableVueModeleCollectionSimpleBase<IFiltreBaseVM<FiltreBase>, FiltreBase>
    {
        private readonly ManagerProjetClient _Manager;
        private readonly UndoRedoManager _UndoRedoManager;
        private readonly FiltreGroupeVM _Parent;
        private readonly ISelecteur _Selecteur;
        private readonly Action _UpdateNbreFiltres;
        private readonly Projet _Projet;
        private readonly bool _IsAutoriserPreviousRecord;
        private readonly bool _IsTraductionSQLPossible;
        private readonly EnumTypeExecution _TypeExecution;

        public MyObservableFiltreBaseCollection(List<FiltreBase> liste, ManagerProjetClient manager, UndoRedoManager undoRedoManager, FiltreGroupeVM parent,
            ISelecteur selecteur, Action updateNbreFiltres, Projet projet, bool isAutoriserPreviousRecord, bool isTraductionSQLPossible, EnumTypeExecution typeExecution)
            : base(liste)
        {
            _Manager = manager;
            _UndoRedoManager = undoRedoManager;
            _Parent = parent;
            _Selecteur = selecteur;
            _UpdateNbreFiltres = updateNbreFiltres;
            _Projet = projet;
            _IsAutoriserPreviousRecord = isAutoriserPreviousRecord;
            _IsTraductionSQLPossible = isTraductionSQLPossible;
            _TypeExecution = typeExecution;
            PeuplerCollection();
        }

        public override IFiltreBaseVM<FiltreBase> Convertir(FiltreBase objet)
        {
            IFiltreBaseVM<FiltreBase> filtreVM = objet is FiltreGroupe groupe
                ? new FiltreGroupeVM(groupe, _Manager, _UndoRedoManager, _Selecteur, _UpdateNbreFiltres, _Projet, _IsAutoriserPreviousRecord, _IsTraductionSQLPossible, _TypeExecution)
                : new FiltreVM((Filtre)objet, _Manager, _UndoRedoManager, _Selecteur, _UpdateNbreFiltres, null, _Projet, _IsAutoriserPreviousRecord);
            filtreVM.SetParent(_Parent);
            return filtreVM;
        }

        /// <summary>Every criterion and group below the group, depth first.</summary>
        public IEnumerable<IFiltreBaseVM> Enumerer()
        {
            foreach (IFiltreBaseVM filtre in this)
            {
                yield return filtre;
                if (filtre is FiltreGroupeVM groupe)
                    foreach (IFiltreBaseVM enfant in groupe.Enumerer())
                        yield return enfant;
            }
        }

    }

    /// <summary>
    /// View model of a criterion or group of a filter tree: its place in the tree, its negation and its state in the view.
    /// </summary>
    public abstract class FiltreBaseVM<T> : VueModeleBase<T>, IFiltreBaseVM<T> where T : FiltreBase
    {
        protected readonly UndoRedoManager _UndoRedoManager;
        protected readonly ISelecteur _Selecteur;
        private FiltreGroupeVM? _Parent;
        private bool _IsOuvert = true;
        private bool _IsSelected;
        private bool _IsVisible = true;
        private bool _IsEnabled = true;

        protected FiltreBaseVM(T objet, UndoRedoManager undoRedoManager, ISelecteur selecteur) : base(objet)
        {
            _UndoRedoManager = undoRedoManager;
            _Selecteur = selecteur;
        }

        public FiltreGroupeVM? Parent
        {
            get => _Parent;
            set => _Parent = value;
        }

        IMyGroupe? IMyComposite.Parent => _Parent;

        public void SetParent(FiltreGroupeVM parent)
        {
            _Parent = parent;
            ObjetBinded.Parent = parent?.ObjetBinded;
        }

        public bool IsNot
        {
            get => ObjetBinded.IsNot;
            set
            {
                ObjetBinded.IsNot = value;
                OnPropertyChanged(nameof(IsNot));
                OnPropertyChangedIsNot();
            }
        }

        protected virtual void OnPropertyChangedIsNot()
        {
        }

        public bool IsHerited => ObjetBinded.Heritage.IsItemVerrouilled;

        public virtual string NomDelivery => ObjetBinded.Identifiant;

        public virtual IEnumerable<RegleBase> EnumererRegle() => Regles;

        public IFiltreBaseVM? Precedent()
        {
            int index = _Parent?.Liste.IndexOf(this) ?? -1;
            return index > 0 ? _Parent!.Liste[index - 1] : null;
        }

        public IFiltreBaseVM? Suivant()
        {
            int index = _Parent?.Liste.IndexOf(this) ?? -1;
            return index >= 0 && index < _Parent!.Liste.Count - 1 ? _Parent.Liste[index + 1] : null;
        }

        public bool IsOuvert
        {
            get => _IsOuvert;
            set { _IsOuvert = value; OnPropertyChanged(nameof(IsOuvert)); }
        }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (_IsSelected == value)
                    return;
                _IsSelected = value;
                if (value) _Selecteur?.AjouterSelection(this);
                else _Selecteur?.RetirerSelection(this);
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsEnabled
        {
            get => _IsEnabled;
            set { _IsEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }

        public bool IsVisible
        {
            get => _IsVisible;
            set { _IsVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }
    }

    /// <summary>
    /// The logical operator shown between two criteria of a group (and, or); it stands only in the group's display tree.
    /// </summary>
    public sealed class FiltreAfficheVM : GalroVik.RUI.VueModele.VueModeleBase, IFiltreBaseVM
    {
        private readonly FiltreGroupeVM _Parent;
        private readonly UndoRedoManager _UndoRedoManager;
        private readonly ISelecteur _Selecteur;
        private bool _IsOuvert = true;
        private bool _IsSelected;
        private bool _IsVisible = true;
        private bool _IsFocusedOnText;

        public FiltreAfficheVM(FiltreGroupeVM parent, UndoRedoManager undoRedoManager, ISelecteur selecteur)
        {
            _Parent = parent;
            _UndoRedoManager = undoRedoManager;
            _Selecteur = selecteur;
        }

        public FiltreGroupeVM Parent => _Parent;

        IMyGroupe IMyComposite.Parent => _Parent;

        /// <summary>The operator's name, as the view shows it.</summary>
        public string Libelle => _Parent.GetOperateur().GetLibelle().ToLower();

        /// <summary>Tells the view that the group's operator changed.</summary>
        public void NotifyPropertyForMap() => OnPropertyChanged(nameof(Libelle));

        public bool IsFocusedOnText
        {
            get => _IsFocusedOnText;
            private set { _IsFocusedOnText = value; OnPropertyChanged(nameof(IsFocusedOnText)); }
        }

        /// <summary>Puts the focus on the operator's text.</summary>
        public void FocusedOnText()
        {
            IsFocusedOnText = false;
            IsFocusedOnText = true;
        }

        public IFiltreBaseVM? Precedent()
        {
            int index = _Parent.ArbreAvecAffiche.IndexOf(this);
            return index > 0 ? _Parent.ArbreAvecAffiche[index - 1] : null;
        }

        public IFiltreBaseVM? Suivant()
        {
            int index = _Parent.ArbreAvecAffiche.IndexOf(this);
            return index >= 0 && index < _Parent.ArbreAvecAffiche.Count - 1 ? _Parent.ArbreAvecAffiche[index + 1] : null;
        }

        public bool IsNot
        {
            get => false;
            set { }
        }

        public bool IsHerited => _Parent.IsHerited;

        public string NomDelivery => Libelle;

        public MyException.FW.Classe.RetourAvecErreur IsValide() => MyException.FW.Classe.RetourAvecErreur.OperationReussie;

        public bool IsOuvert
        {
            get => _IsOuvert;
            set { _IsOuvert = value; OnPropertyChanged(nameof(IsOuvert)); }
        }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (_IsSelected == value)
                    return;
                _IsSelected = value;
                if (value) _Selecteur?.AjouterSelection(this);
                else _Selecteur?.RetirerSelection(this);
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsEnabled => true;

        public bool IsVisible
        {
            get => _IsVisible;
            set { _IsVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }
    }
}

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Broken when the active criteria of a group cannot run in one place: under "or", some only in the database and
    /// others only in the report.
    /// </summary>
    public sealed class RegleCompatibliteFiltre : RegleBase
    {
        private readonly FiltreGroupeVM _Groupe;
        private readonly bool _IsTraductionSQLPossible;

        public RegleCompatibliteFiltre(FiltreGroupeVM groupe, bool isTraductionSQLPossible)
        {
            _Groupe = groupe;
            _IsTraductionSQLPossible = isTraductionSQLPossible;
        }

        protected override void InternalVerifier()
        {
            EnumCompatibiliteExecutionFiltre compatibilite = _Groupe.ObjetBinded.GetCompatibilite(_Groupe.GetTypeExecution(), false, _IsTraductionSQLPossible);
            IsRespected = compatibilite != EnumCompatibiliteExecutionFiltre.Aucun;
            Description = IsRespected ? string.Empty : Traduction.rs_SQLX_Incompatible;
        }
    }
}

namespace MyKernel.RUI.VueModele
{
    using MyException.FW.Classe;

    /// <summary>
    /// The obsolescence rules of a model field, for the view models that use it.
    /// </summary>
    public static class ChampObsolescenceRegleHelper
    {
        /// <summary>A rule broken while the field is marked obsolete.</summary>
        public static IEnumerable<RegleBase> ReglesPourObsolescences(this Champ champ)
        {
            yield return new RegleLambda(() => champ.Obsolescence.IsObsolete
                ? new RetourAvecErreur(false, Traduction.rs_CeChampEstObsolete)
                : RetourAvecErreur.OperationReussie);
        }
    }
}
