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
    using GalroVik.FW.Interface;
    using MyKernel.RUI.VueModele.Regle;

    /// <summary>
    /// The field operands of a filter that compares a field with other fields: one selector for each operand.
    /// </summary>
    public abstract class FiltreChampBaseVM : SousFiltreBaseVM
    {
        protected readonly UndoRedoManager _UndoRedoManager;
        private readonly SelecteurUnique<ISelectable> _SelecteurChamp1 = new SelecteurUnique<ISelectable>();
        private readonly SelecteurUnique<ISelectable> _SelecteurChamp2 = new SelecteurUnique<ISelectable>();
        private readonly RegleFiltreChamp _RegleFiltreChamp;

        protected FiltreChampBaseVM(ProprieteFiltreBaseVM parent, UndoRedoManager undoRedoManager) : base(parent)
        {
            _UndoRedoManager = undoRedoManager;
            _RegleFiltreChamp = new RegleFiltreChamp(parent, this);
            _SelecteurChamp1.SelectionChanged += (s, e) => _RegleFiltreChamp.Verifier();
            _SelecteurChamp2.SelectionChanged += (s, e) => _RegleFiltreChamp.Verifier();
        }

        public SelecteurUnique<ISelectable> SelecteurChamp1 => _SelecteurChamp1;

        public SelecteurUnique<ISelectable> SelecteurChamp2 => _SelecteurChamp2;

        public RegleFiltreChamp RegleFiltreChamp => _RegleFiltreChamp;

        /// <summary>Fills the operands' field lists and selects the filter's current fields.</summary>
        public abstract void InitialiserChamps(Champ champ1, Champ champ2);

        public abstract void UpdateLibelleListesChamps();

        /// <summary>Makes a field unselectable (the filtered field itself).</summary>
        public abstract void DisableChamp(IIdentifiable champ);

        public virtual UndoRedoBase CreerUndoRedoPourModification(FiltreVM objet) => new ChampSwapAction(objet, this);
    }

    /// <summary>
    /// The attribute operands of a filter on the users' attributes: the project's attribute names to choose from.
    /// </summary>
    public sealed class FiltreAttributVM : SousFiltreBaseVM
    {
        private readonly MyObservableNommableValeurCollection<string> _Attributs1;
        private readonly MyObservableNommableValeurCollection<string> _Attributs2;
        private readonly SelecteurUnique<NommableValeurVM<string>> _CboItems1 = new SelecteurUnique<NommableValeurVM<string>>();
        private readonly SelecteurUnique<NommableValeurVM<string>> _CboItems2 = new SelecteurUnique<NommableValeurVM<string>>();
        private readonly RegleFiltreAttribut _RegleFiltreAttribut;

        public FiltreAttributVM(Filtre filtre, ProprieteFiltreBaseVM parent, Projet projet) : base(parent)
        {
            List<string> noms = projet.GestionUtilisateurs.Utilisateurs.SelectMany(u => u.Attributs.Keys).Select(a => a.Nom).Distinct().OrderBy(n => n).ToList();
            _Attributs1 = new MyObservableNommableValeurCollection<string>(noms, n => n, _CboItems1);
            _Attributs2 = new MyObservableNommableValeurCollection<string>(noms, n => n, _CboItems2);
            _RegleFiltreAttribut = new RegleFiltreAttribut(parent, this);
            NommableValeurVM<string>? attribut1 = _Attributs1.FirstOrDefault(a => filtre.Attribut1.Contains(a.Valeur));
            if (attribut1 != null) attribut1.IsSelected = true;
            NommableValeurVM<string>? attribut2 = _Attributs2.FirstOrDefault(a => a.Valeur == filtre.Attribut2);
            if (attribut2 != null) attribut2.IsSelected = true;
            _CboItems1.SelectionChanged += (s, e) => _RegleFiltreAttribut.Verifier();
            _CboItems2.SelectionChanged += (s, e) => _RegleFiltreAttribut.Verifier();
            Regles.Add(_RegleFiltreAttribut);
        }

        public MyObservableNommableValeurCollection<string> Attributs1 => _Attributs1;

        public MyObservableNommableValeurCollection<string> Attributs2 => _Attributs2;

        public SelecteurUnique<NommableValeurVM<string>> CboItems1 => _CboItems1;

        public SelecteurUnique<NommableValeurVM<string>> CboItems2 => _CboItems2;

        public SelecteurUnique<NommableValeurVM<string>> GetSelecteurAttribut1() => _CboItems1;

        public SelecteurUnique<NommableValeurVM<string>> GetSelecteurAttribut2() => _CboItems2;

        public RegleFiltreAttribut RegleFiltreAttribut => _RegleFiltreAttribut;

        /// <summary>Clears both attribute choices.</summary>
        public void ViderAttributs()
        {
            _CboItems1.Deselectionner();
            _CboItems2.Deselectionner();
        }

        public UndoRedoBase CreerUndoRedoPourModification(FiltreVM objet) => new SetAttributeValueCommand(objet, this);
    }

    /// <summary>
    /// The search box of one value operand of a filter: the text typed, and whether the last search came from it.
    /// </summary>
    public sealed class RechercheValeurVM : GalroVik.RUI.VueModele.VueModeleBase
    {
        private readonly FiltreValeurVM _Parent;
        private readonly bool _IsValeur1;
        private readonly EnumTypeExecution _TypeExecution;
        private string _RechercheValeur = string.Empty;
        private bool _RechercheValeurEnabled;
        private bool _IsInEdition;

        public RechercheValeurVM(FiltreValeurVM parent, bool isValeur1, EnumTypeExecution typeExecution)
        {
            _Parent = parent;
            _IsValeur1 = isValeur1;
            _TypeExecution = typeExecution;
        }

        public bool IsValeur1 => _IsValeur1;

        public string RechercheValeur
        {
            get => _RechercheValeur;
            set { _RechercheValeur = value ?? string.Empty; OnPropertyChanged(nameof(RechercheValeur)); }
        }

        public bool RechercheValeurEnabled
        {
            get => _RechercheValeurEnabled;
            private set { _RechercheValeurEnabled = value; OnPropertyChanged(nameof(RechercheValeurEnabled)); }
        }

        public bool IsInEdition
        {
            get => _IsInEdition;
            set { _IsInEdition = value; OnPropertyChanged(nameof(IsInEdition)); }
        }

        /// <summary>Searches the field's values that contain the typed text, from this box when it is shown.</summary>
        public void LancerRechercheValeur(bool isVisible)
        {
            RechercheValeurEnabled = isVisible;
            if (isVisible)
                _Parent.LancerRechercheValeurs();
        }
    }
}
