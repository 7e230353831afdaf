using MyData.BI.BI.Classe;
using MyData.BI.BI.Classe.Elements.Sql.Composant;
using MyData.BI.BI.Classe.Elements.Sql.Composant.Champs;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Regles;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Représente le modèle d'une requête pour le datamanager.
/// </summary>
internal sealed partial class RequeteEditVM : ProprieteVueModeleDCBase
{
    #region Champs privés

    /// <summary>
    /// La constructeur de modèle.
    /// </summary>
    private readonly ConstructionModeleVM _ConstructionModeleVM;

    /// <summary>
    /// La requête à laquelle est liée la requête.
    /// </summary>
    private readonly RequeteVM _Requete;

    /// <summary>
    /// La règle de validation de la requête.
    /// </summary>
    private readonly RegleRequeteValide _RegleRequeteValide;

    private readonly NomUniqueDansListe _NomUniqueDansListe;

    /// <summary>
    /// La valeur du nom de la requête.
    /// </summary>
    private string _Nom;

    private static readonly string NOM_PROPERTYNAME = MyCore.FW.Helper.ReflexionHelper<RequeteEditVM>.GetNomMembreAvecAjout(vm => vm.Nom);

    private ICommand _Check;

    #endregion

    #region Constructeur

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="RequeteEditVM"/>.
    /// </summary>
    /// <param name="isModeCreation">Précise si le modèle est en mode création.</param>
    /// <param name="undoRedoManager">Le responsable d'undo/Redo.</param>
    /// <param name="requeteVM">La requete correspondant au modèle.</param>
    /// <param name="constructionModele">Le constructeur dumodèle.</param>
    internal RequeteEditVM(bool isModeCreation, UndoRedoManager undoRedoManager, RequeteVM requeteVM, ConstructionModeleVM constructionModele)
        : base(isModeCreation, undoRedoManager, true)
    {
        _Requete = requeteVM;
        _ConstructionModeleVM = constructionModele;
        _Nom = _Requete.Nom;

        Tables = new ObservableCollection<TableVM>();

        foreach (var tableVM in _ConstructionModeleVM.GetTables())
        {
            var containsTable = ContainsTable(tableVM.ObjetBinded);

            tableVM.IsSelected = containsTable;
            // In edit mode, a table that is already in the query and inherited is locked; every
            // table is enabled while creating.
            tableVM.IsEnabled = _IsModeCreation || !containsTable || !_Requete.ObjetBinded.TablesHerited.Contains(tableVM.ObjetBinded);
            Tables.Add(tableVM);
        }

        _RegleRequeteValide = new RegleRequeteValide(this);
        Regles.Add(_RegleRequeteValide);
        // Checked right away so the initial state shows any error before the user edits anything.
        _RegleRequeteValide.Verifier();

        // The name must differ from those of the model's other queries; the Nom getter is
        // read lazily so each check uses the current name.
        _NomUniqueDansListe = new NomUniqueDansListe(() => Nom, _ConstructionModeleVM.Requetes.Where(requete => requete != _Requete).Select(d => d.Nom), null);
        Regles.Add(_NomUniqueDansListe);
        _NomUniqueDansListe.Verifier();
    }

    #endregion

    #region Propriétés

    /// <summary>
    /// Obtient ou définit le nom de la requête.
    /// </summary>
    public string Nom
    {
        get { return _Nom; }
        set
        {
            _Nom = value;
            OnPropertyChanged(NOM_PROPERTYNAME);
            // Rechecked on every set, so the uniqueness error follows typing; the value is not
            // trimmed or compared beforehand.
            _NomUniqueDansListe.Verifier();
        }
    }

    /// <summary>
    /// Obtient les tables.
    /// </summary>
    public ObservableCollection<TableVM> Tables { get; }

    /// <summary>
    /// Obtient une valeur qui indique si la requête s’alimenter d'une requête parent.
    /// </summary>
    public bool IsVerrouilled => _ConstructionModeleVM.IsVerrouilled;

    /// <summary>
    /// Obtient la commande pour la vérification de sélection des tables.
    /// </summary>
    public ICommand CheckCommand => _Check ?? (_Check = new DelegateCommand(Verifier));

    #endregion

    #region Méthodes

    /// <summary>
    /// Crée un UndoRedo à ajouter après la création.
    /// </summary>
    /// <returns>Undo/Redo</returns>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // The modification step is attached as a sub-action of the add step, so creating the query
        // and setting its name and tables undo together.
        var sub = new AddRequeteUndoRedo(_ConstructionModeleVM, _Requete);
        var add = CreerUndoRedoPourModification();
        sub.AddSousAction(add);
        return sub;
    }

    /// <summary>
    /// Obtient le undoRedo pour la modification.
    /// </summary>
    /// <returns>L'undoRedo pour la modification.</returns>
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new RequeteModificationUndo(this, _ConstructionModeleVM, _Requete);
    }

    #endregion
}
