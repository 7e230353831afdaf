/*
 * Provides a filter whose operand is a field chosen from the published models. The constructor
 * wraps each published folder in a FolderNodeVM tree node, and that tree is what the search text
 * narrows and what GetChamp walks to resolve a field by base and field identifier. Whenever the
 * filter type is Champ, the field sub-filter's model is rebuilt from ConstruireModele, both when
 * the type changes and when the selected field changes. AjouterExecute swaps in a freshly created
 * user filter under the same parent and then re-initialises the view-model from an empty field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using App.Views;
using MyAdministrator.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;

/// <summary>
/// Représente un filtre utilisateur sur les champs des modèles publiés
/// </summary>
internal sealed partial class ChampFiltreVM : ProprieteFiltreBaseVM
{
    /// <summary>
    /// Source du projet client
    /// </summary>
    private readonly SourceProjetClient sourceProjetClient;

    /// <summary>
    /// Source du modèle d'utilisateur de la base
    /// </summary>
    private readonly IProprietesUtilisateurBaseVM proprietesUtilisateur;
    /// <summary>
    /// Passed to FabriqueFiltreVM when AjouterExecute builds the new filter view-model.
    /// </summary>
    private readonly ISelecteur selecteurInterface;
    /// <summary>
    /// Backing store of ListeModelesPublied, holding one node per published folder given to the
    /// constructor.
    /// </summary>
    private readonly ObservableCollection<FolderNodeVM> modelesPublies;
    /// <summary>
    /// Property name computed once per type and reused for every change notification.
    /// </summary>
    private static readonly string texteRechercheNom = ReflexionHelper<ChampFiltreVM>.GetNomMembreAvecAjout(vm => vm.TexteRecherche);
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    private string texteRecherche = string.Empty;

    internal ChampFiltreVM(FiltreVM element, FiltreGroupeVM filtreParent, IEnumerable<DossierPublied> configurationSource, int index, bool isConfiguration, ContainerGenerateurIdentifiantChamp generateurIdentifiant, MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager, GalroVik.RUI.VueModele.WorkerManager workerManager, MyKernel.BI.BI.Classe.SourceProjetClient sourceClient, IProprietesUtilisateurBaseVM proprieteUtilisateurBase, ISelecteur selecteurBase, Action updateNbreFiltres) :
                                                base(null, element, filtreParent, index, false, isConfiguration, undoRedoManager, generateurIdentifiant, sourceClient.PersistanceProjet.Projet, workerManager, null, sourceClient, updateNbreFiltres, EnumTypeExecution.Sql, true)
    {
        proprietesUtilisateur = proprieteUtilisateurBase;
        selecteurInterface = selecteurBase;

        sourceProjetClient = sourceClient;
        // Must be created before the loop below, because ListeModelesPublied returns this field.
        modelesPublies = new ObservableCollection<FolderNodeVM>();

        foreach (var dossierPublied in configurationSource)
            ListeModelesPublied.Add(new FolderNodeVM(dossierPublied, _SelecteurFiltreChamp, sourceClient));

        // Runs after the folder nodes are added, so the published tree is complete by then.
        Initialiser(element.ObjetBinded.Champ);
    }
            
    public override EnumFiltre SelectedTypeFiltre
    {
        get => _SelectedTypeFiltre;
        set
        {
            // The value is stored first so that the checks and formula below see the new type.
            _SelectedTypeFiltre = value;
            // A field filter compares against the model built from the current selection, so
            // that model is refreshed here.
            if (SelectedTypeFiltre == EnumFiltre.Champ)
                ((FiltreChampModeleVM)FiltreChamp).Modele = ConstruireModele();
            // Rules are checked and the formula recomputed only after the field model has been
            // refreshed.
            VerifierRegles();
            CalculerFormule();
            OnPropertyChanged(_SelectedTypeFiltreName);
        }
    }

    /// <summary>
    /// Left empty, so no aggregation is set up for this filter.
    /// </summary>
    protected override void InitialiserAgregation(Champ champ, MyKernel.BI.BI.MyEnum.EnumAgregation agregation)
    {
    }

    public ObservableCollection<FolderNodeVM> ListeModelesPublied => modelesPublies;

    /// <summary>
    /// Texte à rechercher
    /// </summary>
    public string TexteRecherche
    {
        get => texteRecherche;
        set
        {
            texteRecherche = value;

            // The whole published tree is searched again on each assignment, with false as the
            // third argument.
            TreeViewHelper.Rechercher(ListeModelesPublied, texteRecherche, false);

            OnPropertyChanged(texteRechercheNom);
        }
    }
    /// <summary>
    /// True when the bound element's inheritance marks the item as locked.
    /// </summary>
    public bool IsHerited => Element.ObjetBinded.Heritage.IsItemVerrouilled;

    protected override ISelectable GetChamp(string champName, string baseName)
    {
        // The base identifier is matched against the children of every folder node, flattened into
        // one sequence; no match gives null.
        var modelPublied = ListeModelesPublied.SelectMany(i => i.Liste).GetByIdentifiant(baseName);
        if (modelPublied == null)
            return null;
        // The whole subtree of the matched model is walked, but only SelectedChampVM nodes can
        // match the field name; otherwise the result is null.
        return modelPublied.Liste.EnumererArbre().OfType<SelectedChampVM>().GetByIdentifiant(champName);
    }

    protected override void AjouterExecute()
    {
        base.AjouterExecute();

        // The new identifier is generated from the user properties, starting from the default
        // filter identifier.
        var modelSource = MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(proprietesUtilisateur, false, Filtre.IdentifiantParDefaut, true, null, 6);

        // The new user filter belongs to the project and is attached to the parent filter's bound
        // object, then wrapped by the factory, replacing _Element.
        var ObjetBinded = new FiltreUtilisateur(sourceProjetClient.PersistanceProjet.Projet, modelSource, _FiltreParent.ObjetBinded);
        _Element = FabriqueFiltreVM.CreerFiltreVM(ObjetBinded, _Manager, _UndoRedoManager, selecteurInterface, _UpdateNbreFiltres, null, _Projet, false);

        // The new filter has no field yet, so initialisation starts from null, and any previous
        // value filter is then cleared.
        Initialiser(null);
        NettoyerFiltreValeur();
    }
    /// <summary>
    /// No zone filter view-model is created here.
    /// </summary>
    protected override FiltreZoneVM CreerFiltreZoneVM() => null;

    /// <summary>
    /// An empty list is returned, not null.
    /// </summary>
    protected override IEnumerable<ChampBase> GetChamps() => new List<ChampBase>();

    protected override void OnSelectionChampChanged(object sender, SelectionEventArgs e)
    {
        base.OnSelectionChampChanged(sender, e);
        // Keeps the field filter's model in step when the selected field changes, as the
        // SelectedTypeFiltre setter does.
        if (SelectedTypeFiltre == EnumFiltre.Champ)
            ((FiltreChampModeleVM)FiltreChamp).Modele = ConstruireModele();
    }

    protected override FiltreChampBaseVM CreerFiltreChampVM()
    {
        // The field filter is seeded with the bound element's two destination fields.
        var filtreChampVM = new FiltreChampModeleVM(this, _UndoRedoManager);
        filtreChampVM.InitialiserChamps(Element.ObjetBinded.ChampDest1, Element.ObjetBinded.ChampDest2);
        return filtreChampVM;
    }

    /// <summary>
    /// Unlike the Sql execution type given to the base, the value filter runs with
    /// EnumTypeExecution.Memoire.
    /// </summary>
    protected override FiltreValeurVM CreerFiltreValeurVM() => new FiltreValeurPrecedentVM(Element.ObjetBinded, this, _GenerateurIdentifiant, null, _WorkerManager, true, sourceProjetClient.Configuration, sourceProjetClient.Gestionnaire, EnumTypeExecution.Memoire, sourceProjetClient.PersistanceProjet.Projet.GestionUtilisateurs, sourceProjetClient.UtilisateurLogged);

    /// <summary>
    /// A new model is built on every call.
    /// </summary>
    public override IModeleSource GetModele() => ConstruireModele();
}
