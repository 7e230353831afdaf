using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using App.Views;
using GalroVik.RUI.VueModele;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// The impacts and dependencies diagram of a model: the models that it reads (its dependencies, to the left), the
/// model, and the models that read it (its impacts, to the right), one column a level; the next level or all levels.
/// </summary>
internal sealed class DiagramViewModel : VueModeleBaseDC
{
    private static readonly string IsAfficherChampsName = ReflexionHelper<DiagramViewModel>.GetNomMembreAvecAjout(x => x.IsAfficherChamps);
    private readonly ProjetDataDC _ProjetDataDC;
    private bool _IsAfficherChamps;

    internal DiagramViewModel(ProjetDataDC projetDataDC)
    {
        _ProjetDataDC = projetDataDC;
        IsAfficherImpacts = true;
        IsAfficherDependances = true;
    }

    /// <summary>The diagram's items: the analysed model and the models around it.</summary>
    public ObservableCollection<ItemAnalyseBaseVM> Items { get; } = new();

    public bool IsAfficherChamps
    {
        get => _IsAfficherChamps;
        set
        {
            _IsAfficherChamps = value;
            OnPropertyChanged(IsAfficherChampsName);
        }
    }

    internal ProjetDataDC GetProjetDataDC() => _ProjetDataDC;

    /// <summary>The model under analysis, once laid out.</summary>
    internal Modele GetModeleAnalyse() => Items.FirstOrDefault(item => item.IsItemAnalysed)?.ObjetBinded as Modele;

    public bool IsAfficherImpacts { get; private set; }
    public bool IsAfficherDependances { get; private set; }
    public bool IsAfficherToutesLesDependances { get; private set; }

    /// <summary>The diagram's selection: those items are selected, the others not.</summary>
    internal void Selectionner(IEnumerable<ItemAnalyseBaseVM> selection)
    {
        var selectionnes = selection.ToList();
        foreach (var item in Items)
            item.IsSelected = selectionnes.Contains(item);
    }

    internal void SelectionnerEtOuvrirArboEtMettreFocus(IElementObsolete element, bool onlyWindowsElement, bool isFocus)
    {
        AfficherElement(element, IsAfficherImpacts, IsAfficherToutesLesDependances);
        Selectionner(Items.Where(item => item.ObjetBinded == element));
    }

    /// <summary>
    /// Lays the element out with its dependencies and, when asked, its impacts: the next level, or every level.
    /// </summary>
    internal void AfficherElement(IElementObsolete element, bool isAfficherImpacts, bool isToutesLesDependances)
    {
        IsAfficherImpacts = isAfficherImpacts;
        IsAfficherToutesLesDependances = isToutesLesDependances;
        Items.Clear();
        if (element is not Modele modele)
            return;
        var dependances = Niveaux(modele, m => m.ModelesUtilised);
        var impacts = isAfficherImpacts ? Niveaux(modele, m => _ProjetDataDC.ObjetBinded.GetModelesUtlisant(m)) : new List<List<Modele>>();
        int colonneModele = dependances.Count;
        for (int niveau = 0; niveau < dependances.Count; niveau++)
            Ajouter(dependances[niveau], colonneModele - niveau - 1, false);
        Ajouter(new List<Modele> { modele }, colonneModele, true);
        for (int niveau = 0; niveau < impacts.Count; niveau++)
            Ajouter(impacts[niveau], colonneModele + niveau + 1, false);
    }

    /// <summary>The models met level by level from the model, each once; only the first level unless all are shown.</summary>
    private List<List<Modele>> Niveaux(Modele modele, Func<Modele, IEnumerable<Modele>> suivants)
    {
        var niveaux = new List<List<Modele>>();
        var vus = new HashSet<Modele> { modele };
        var niveau = suivants(modele).Where(vus.Add).ToList();
        while (niveau.Count > 0)
        {
            niveaux.Add(niveau);
            if (!IsAfficherToutesLesDependances)
                break;
            niveau = niveau.SelectMany(suivants).Where(vus.Add).ToList();
        }
        return niveaux;
    }

    private void Ajouter(List<Modele> modeles, int colonne, bool isItemAnalysed)
    {
        for (int ligne = 0; ligne < modeles.Count; ligne++)
            Items.Add(new ModeleAnalyseVM(modeles[ligne], ligne, colonne, isItemAnalysed, IsAfficherImpacts, _ProjetDataDC,
                element => AfficherElement(element, true, IsAfficherToutesLesDependances),
                element => AfficherElement(element, false, IsAfficherToutesLesDependances),
                AnnulerObsolescence, SelectionnerDansData, RafraichirItems, GetItem, RafraichirItems, RafraichirItems,
                item => AfficherElement(item.ObjetBinded, IsAfficherImpacts, true)));
    }

    /// <summary>An obsolete model is made current again through the undo manager.</summary>
    private void AnnulerObsolescence(Func<ItemAnalyseBaseVM> getItem)
    {
        if (getItem().IsObsolete)
            UndoRedoManager.Do(new AnnulerObsolescenceAction(getItem, _ProjetDataDC));
    }

    /// <summary>The item's model is selected in the project's tree.</summary>
    private void SelectionnerDansData(ItemAnalyseBaseVM item)
    {
        var itemProjet = _ProjetDataDC.GetItemModeleDataVM(((Modele)item.ObjetBinded).Identifiant);
        if (itemProjet == null)
            return;
        _ProjetDataDC.GetSelecteurItemsProjet().Deselectionner();
        itemProjet.IsSelected = true;
    }

    private ItemAnalyseBaseVM GetItem(string identifiant) => Items.FirstOrDefault(item => item.Identifiant == identifiant);

    private void RafraichirItems()
    {
        foreach (var item in Items)
            item.OnPropertyChanged(string.Empty);
    }
}
