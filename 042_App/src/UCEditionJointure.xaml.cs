using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Regles;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Classe de la vue model associé à la vue UCEditionJointure
/// </summary>
internal sealed partial class JointureEditVM : MyKernel.RUI.VueModele.ProprieteVueModeleDCBase
{
    /// <summary>
    /// La jointure que l'on souhaite éditer.
    /// </summary>
    private readonly MyData.RUI.VueModele.JointureVM _Jointure;

    /// <summary>
    /// Le champ d'édition du modèle.
    /// </summary>
    private readonly MyData.RUI.VueModele.ConstructionModeleVM _ConstructionModele;

    /// <summary>
    /// Le champ d'édition du projet.
    /// </summary>
    private readonly MyData.RUI.VueModele.ProjetDataDC _ProjetDataDC;

    /// <summary>
    /// Les modifications sur les champs du projet
    /// </summary>
    private System.Collections.Generic.List<MyKernel.RUI.UndoRedo.UndoRedoBase> _ChangerProp;

    /// <summary>
    /// Si le champ 1 est hérité true sinon false
    /// </summary>
    private readonly bool _IsChamp1Herite;

    /// <summary>
    /// Si le 2 est hérité true sinon false
    /// </summary>
    private readonly bool _IsChamp2Herite;

    /// <summary>
    /// La liste des index du champ
    /// </summary>
    private readonly System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp>> _ListeIndexCle;

    /// <summary>
    /// L'index du champ1
    /// </summary>
    private MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp> _SelectedIndex1;

    /// <summary>
    /// Le nom de la propriété de <see cref="SelectedIndex1"/>
    /// </summary>
    private static readonly string _NomProprieteSelectedIndex1;

    /// <summary>
    /// L'index du Champ2
    /// </summary>
    private MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp> _SelectedIndex2;

    /// <summary>
    /// Le nom de la propriété de <see cref="SelectedIndex2"/>
    /// </summary>
    private static readonly string _NomProprieteSelectedIndex2;

    /// <summary>
    /// Nom de la table du champ1
    /// </summary>
    private readonly string _Alias1;

    /// <summary>
    /// Nom de la table du champ 2
    /// </summary>
    private readonly string _Alias2;

    /// <summary>
    /// Padding du libelle champ1
    /// </summary>
    private readonly string _Champ1;

    /// <summary>
    /// Padding du libelle champ2
    /// </summary>
    private readonly string _Champ2;

    /// <summary>
    /// Si l'avertissement sur l'optimisation des jointures doit etre affiché
    /// </summary>
    private bool _IsMasquerAvertissement;

    /// <summary>
    /// Le nom de la propriété de <see cref="IsMasquerAvertissement"/>
    /// </summary>
    private static readonly string _NomProprieteIsMasquerAvertissement;

    /// <summary>
    /// La règle d'indexation de la jointure
    /// </summary>
    private readonly MyData.RUI.VueModele.Regles.RegleIndexationJointure _RegleIndexJointure;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="jointureVM">La jointure considéré.</param>
    /// <param name="isPropCreation">Si la création est en cours.</param>
    /// <param name="constructionModeleVM">Le champ logique du modèle en cours.</param>
    internal JointureEditVM(MyData.RUI.VueModele.JointureVM jointureVM, bool isPropCreation, MyData.RUI.VueModele.ConstructionModeleVM constructionModeleVM)
        : base(isPropCreation, constructionModeleVM.GetGestionnaireUndoRedo(), !isPropCreation)
    {
        // The view model works on a copy of the join's indexes and warning flag; nothing reaches
        // the model until OK creates the undo action.
        this._Jointure = jointureVM;
        this._ConstructionModele = constructionModeleVM;
        this._ProjetDataDC = constructionModeleVM.ProjetDataDC;
        this._ListeIndexCle = new System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp>>();
        // There is one list entry for each EnumIndexChamp value, shared by both fields' selectors.
        foreach (var index in GalroVik.FW.Helper.EnumHelper.GetValeurs<MyKernel.BI.BI.MyEnum.EnumIndexChamp>())
        {
            ListeIndexCle.Add(new MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp>(index, MyKernel.BI.BI.MyEnum.IndexChampHelper.GetLibelle, null));
        }

        // An inherited field is recorded at construction so the view can treat it differently.
        this._IsChamp1Herite = jointureVM.Champ1.IsItemLocked();
        this._SelectedIndex1 = this.GetIndexChamp(jointureVM.Champ1);
        this._Alias1 = jointureVM.Table1.Alias;
        this._Champ1 = jointureVM.Champ1.Nom;
        this._IsChamp2Herite = jointureVM.Champ2.IsItemLocked();
        this._SelectedIndex2 = this.GetIndexChamp(jointureVM.Champ2);
        this._Alias2 = jointureVM.Table2.Alias;
        this._Champ2 = jointureVM.Champ2.Nom;
        this._IsMasquerAvertissement = ((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Jointure>)jointureVM).ObjetBinded.IsMasquerAvertissement;
        // The rule is created after both selections are set because it reads them; it is checked
        // once here so any warning shows from the start.
        this._RegleIndexJointure = new MyData.RUI.VueModele.Regles.RegleIndexationJointure(this, constructionModeleVM);
        this.RegleIndexJointure.Verifier();
    }

    /// <summary>
    /// Constructeur statique
    /// </summary>
    static JointureEditVM()
    {
        // Property names are resolved once from expressions, so a renamed property keeps its
        // change notification in step.
        _NomProprieteSelectedIndex1 = MyCore.FW.Helper.ReflexionHelper<JointureEditVM>.GetNomMembreAvecAjout(instance => instance.SelectedIndex1);
        _NomProprieteSelectedIndex2 = MyCore.FW.Helper.ReflexionHelper<JointureEditVM>.GetNomMembreAvecAjout(instance => instance.SelectedIndex2);
        _NomProprieteIsMasquerAvertissement = MyCore.FW.Helper.ReflexionHelper<JointureEditVM>.GetNomMembreAvecAjout(instance => instance.IsMasquerAvertissement);
    }

    /// <summary>
    /// Les modifications sur les champs du projet
    /// </summary>
    public System.Collections.Generic.List<MyKernel.RUI.UndoRedo.UndoRedoBase> ChangerProp
    {
        get
        {
            return _ChangerProp;
        }

        private set
        {
            this._ChangerProp = value;
        }
    }

    /// <summary>
    /// Applique les modifications.
    /// </summary>
    protected override void Appliquer()
    {
        // In creation mode, applying is skipped.
        if (_IsModeCreation)
        {
            return;
        }

        base.Appliquer();
    }

    /// <summary>
    /// Indique si le champ 1 est hérité
    /// </summary>
    public bool Champ1IsHerited
    {
        get
        {
            return _IsChamp1Herite;
        }
    }

    /// <summary>
    /// Indique si le champ 2 est hérité
    /// </summary>
    public bool Champ2IsHerited
    {
        get
        {
            return _IsChamp2Herite;
        }
    }

    /// <summary>
    /// Accesseur sur la liste des index
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp>> ListeIndexCle
    {
        get
        {
            return _ListeIndexCle;
        }
    }

    /// <summary>
    /// L'élément index sélectionné du champ1
    /// </summary>
    public MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp> SelectedIndex1
    {
        get
        {
            return _SelectedIndex1;
        }

        set
        {
            _SelectedIndex1 = value;
            // The indexing rule is checked again before the change is announced, so the view sees
            // an up-to-date result.
            this.RegleIndexJointure.Verifier();
            base.OnPropertyChanged(_NomProprieteSelectedIndex1);
        }
    }

    /// <summary>
    /// L'élément index sélectionné du champ2
    /// </summary>
    public MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumIndexChamp> SelectedIndex2
    {
        get
        {
            return _SelectedIndex2;
        }

        set
        {
            _SelectedIndex2 = value;
            // Same order as for field 1: check the rule, then announce the change.
            this.RegleIndexJointure.Verifier();
            base.OnPropertyChanged(_NomProprieteSelectedIndex2);
        }
    }

    /// <summary>
    /// Accesseur sur le nom de le nom de la table pour le champ1
    /// </summary>
    public string Alias1
    {
        get
        {
            return _Alias1;
        }
    }

    /// <summary>
    /// Accesseur sur le nom de la table pour le champ2
    /// </summary>
    public string Alias2
    {
        get
        {
            return _Alias2;
        }
    }

    /// <summary>
    /// Accesseur sur le nom du champ1
    /// </summary>
    public string Champ1
    {
        get
        {
            return _Champ1;
        }
    }

    /// <summary>
    /// Accesseur sur le nom du champ2 
    /// </summary>
    public string Champ2
    {
        get
        {
            return _Champ2;
        }
    }

    /// <summary>
    /// Accesseur sur IsMasquerAvertissement
    /// </summary>
    public bool IsMasquerAvertissement
    {
        get
        {
            return _IsMasquerAvertissement;
        }

        set
        {
            _IsMasquerAvertissement = value;
            base.OnPropertyChanged(_NomProprieteIsMasquerAvertissement);
        }
    }

    /// <summary>
    /// Accesseur sur la règle d'indexation
    /// </summary>
    public MyData.RUI.VueModele.Regles.RegleIndexationJointure RegleIndexJointure
    {
        get
        {
            return _RegleIndexJointure;
        }
    }

    /// <summary>
    /// Permet de valider la saisie utilisateur et de fermer la fenêtre
    /// </summary>
    protected override void OkExecute()
    {
        var continuer = true;
        // Only a field set to a plain index that is not a primary key needs the extra
        // confirmation.
        var getModele1 = this.SelectedIndex1.Valeur == MyKernel.BI.BI.MyEnum.EnumIndexChamp.Index && !this._Jointure.Champ1.IsClePrimaire;
        var getModele2 = this.SelectedIndex2.Valeur == MyKernel.BI.BI.MyEnum.EnumIndexChamp.Index && !this._Jointure.Champ2.IsClePrimaire;

        if (getModele1 && getModele2)
        {
            // If both fields need it, they are checked in a single call, so the user answers once.
            continuer = this.NommerIndex(new MyData.RUI.VueModele.ChampTableVM[] { this._Jointure.Champ1, this._Jointure.Champ2 });
        }
        else if (getModele1)
        {
            continuer = this.NommerIndex(new MyData.RUI.VueModele.ChampTableVM[] { this._Jointure.Champ1 });
        }
        else if (getModele2)
        {
            continuer = this.NommerIndex(new MyData.RUI.VueModele.ChampTableVM[] { this._Jointure.Champ2 });
        }

        // If the confirmation declines, the dialog stays open and no change is made.
        if (continuer)
        {
            base.OkExecute();
        }
    }

    /// <summary>
    /// Each field that becomes a plain index without an index name gets a name unique in the project, through the
    /// changes that the join's index step applies with it.
    /// </summary>
    private bool NommerIndex(MyData.RUI.VueModele.ChampTableVM[] champs)
    {
        var nomsIndex = this._ProjetDataDC.ObjetBinded.RecuperNomsIndexProjet().ToList();
        this.ChangerProp ??= new System.Collections.Generic.List<MyKernel.RUI.UndoRedo.UndoRedoBase>();
        foreach (var champ in champs.Where(champ => string.IsNullOrEmpty(champ.NomIndex)))
        {
            var nomIndex = MyKernel.BI.BI.Helper.ChampHelper.GetNomIndex(this._ProjetDataDC.ObjetBinded, this._ConstructionModele.ObjetBinded, nomsIndex, this._ProjetDataDC.ObjetBinded.GetDatawarehouse().GetTailleNomSQL());
            nomsIndex.Add(nomIndex);
            this.ChangerProp.Add(new ChangerPropriete<MyData.RUI.VueModele.ChampTableVM, string>(champ, static (c, valeur) => c.NomIndex = valeur, champ.NomIndex, nomIndex, string.Empty));
        }
        return true;
    }

    /// <summary>
    /// Créer le l'UndoRedo pour la création.
    /// </summary>
    /// <returns>Undo redo créé.</returns>
    public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creating and modifying a join use the same undo action, which records the index changes.
        return this.CreerUndoRedoPourModification();
    }

    /// <summary>
    /// Créer le l'UndoRedo pour la modification.
    /// </summary>
    /// <returns>Undo redo créé.</returns>
    public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
    {
        return new JointureIndexAction(this._Jointure, this, this._ConstructionModele);
    }
}
