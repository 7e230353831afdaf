/*
 * Abstract base for destination-side field view models arranged in a tree of groups, wrapping a
 * ChampBase and exposing its name, visibility, parent and search state to bindings. Setters write
 * through to the bound ChampBase where the value lives there, and raise change notifications using
 * property names computed once in the static constructor. The Parent setter mirrors the link onto
 * the model, so the view-model tree and the ChampBase tree stay aligned. Search support keeps
 * found flags, lets a tree search walk children through ChampGroupeDestinationVM lists and expand
 * ancestors, and matches leaf fields by a case-insensitive name search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// Base d'un ViewModele de <see cref="ChampBase"/> visible en destination
/// </summary>
public abstract partial class ChampBaseDestinationBaseVM : SelectedBaseVM<ChampBase>, IChampBaseVM<ChampBase>, IChampBaseVM,
    IMyCompositeVM, IMyComposite, IOuvrable, IIdentifiable, INom, IVueModeleBase<ChampBase>, INotifyPropertyChanged,
    IChampModeleBaseVM<ChampBase>, INomModifiable, IElementArborscentRecherchable, IElementBringIntoView,
    IElementRecherchable, IRecherchable,
    IMyCompositeVMAvecSetParent<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>,
    IMyCompositeAvecSetParent<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>,
    IMyComposite<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>,
    IMyCompositeVM<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>
{
    internal static readonly string NomPropertyName;
    private static readonly string NomEnCoursRenommagePropertyName;
    private string? _nomEnCoursRenommage;
    private static readonly string IsInEditionPropertyName;
    private bool _IsInEdition;
    private static readonly string ParentPropertyName;
    private ChampGroupeDestinationVM? _parent;
    internal static readonly string IsChampVisiblePropertyName;
    private static readonly string IsTrouvedPropertyName;
    private static readonly string IsTrouvedOuEnfantIsTrouvedPropertyName;

    protected ChampBaseDestinationBaseVM(ChampBase objetbinded, ISelecteur selecteur) :
        base(objetbinded, selecteur)
    {
    }

    #region CONSTRUCTEUR

    static ChampBaseDestinationBaseVM()
    {
        NomPropertyName = ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreAvecAjout(c => c.Nom);
        NomEnCoursRenommagePropertyName =
            ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreAvecAjout(c => c.NomEnCoursRenommage);
        IsInEditionPropertyName = ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreAvecAjout(c => c.IsInEdition);
        ParentPropertyName = ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreAvecAjout(c => c.Parent);
        IsChampVisiblePropertyName =
            ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreAvecAjout(c => c.IsChampVisible);
        // These two names come from GetNomMembreSansAjout, unlike the others, which use
        // GetNomMembreAvecAjout.
        IsTrouvedPropertyName = ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreSansAjout(c => c.IsTrouved);
        IsTrouvedOuEnfantIsTrouvedPropertyName =
            ReflexionHelper<ChampBaseDestinationBaseVM>.GetNomMembreSansAjout(c => c.IsTrouvedOuEnfantIsTrouved);
    }

    #endregion //CONSTRUCTEUR

    #region PROPRIETES

    public string Identifiant => ObjetBinded.Identifiant;

    public string Nom
    {
        get => ObjetBinded.Nom;
        set
        {
            ObjetBinded.Nom = value;
            OnPropertyChanged(NomPropertyName);
        }
    }

    /// <summary>
    /// Nom du bloc mais qui n'est pas on entrée du modele du bloc
    /// </summary>
    public string NomEnCoursRenommage
    {
        get
        {
            // A null, empty or whitespace pending name falls back to the current Nom and is
            // cached; for example, clearing the box for a field named "Total" makes the next read
            // return "Total".
            if (string.IsNullOrWhiteSpace(_nomEnCoursRenommage)) _nomEnCoursRenommage = Nom;
            return _nomEnCoursRenommage;
        }
        set
        {
            // Setting the same value raises no notification, which avoids redundant binding
            // updates while the user types.
            if (_nomEnCoursRenommage == value) return;
            _nomEnCoursRenommage = value;
            OnPropertyChanged(NomEnCoursRenommagePropertyName);
        }
    }

    public bool IsInEdition
    {
        get => _IsInEdition;
        set
        {
            if (_IsInEdition == value) return;
            _IsInEdition = value;
            OnPropertyChanged(IsInEditionPropertyName);
        }
    }

    public ChampGroupeDestinationVM? Parent
    {
        get => _parent;
        set
        {
            _parent = value;
            // A null parent also clears the model's parent, and a change notification is raised
            // even when the parent is unchanged.
            ObjetBinded.Parent = _parent?.ObjetBinded;

            OnPropertyChanged(ParentPropertyName);
        }
    }

    /// <summary>
    /// The non-generic composite interface sees the same parent, typed as IMyGroupe.
    /// </summary>
    IMyGroupe? IMyComposite.Parent => Parent;

    public void SetParent(ChampGroupeDestinationVM? parent)
    {
        Parent = parent;
    }

    #endregion

    public bool IsChampVisible
    {
        get => ObjetBinded.IsVisible;
        set
        {
            // Visibility is stored only on the model, and an unchanged value neither writes it nor
            // notifies.
            if (value == ObjetBinded.IsVisible) return;
            ObjetBinded.IsVisible = value;
            RaiseIsChampVisibleChanged();
        }
    }

    /// <summary>
    /// Internal so other code can announce a visibility change made directly on the model.
    /// </summary>
    internal void RaiseIsChampVisibleChanged()
    {
        OnPropertyChanged(IsChampVisiblePropertyName);
    }

    #region PROPRIETES RECHERCHE

    /// <summary>
    /// For a root item this yields null despite the null-forgiving operator.
    /// </summary>
    IElementBringIntoView IElementBringIntoView.ParentBringIntoView => Parent!;

    /// <summary>
    /// Groups expose their Liste as children; any other field returns a new empty list, so a tree
    /// search stops there.
    /// </summary>
    IEnumerable<IElementArborscentRecherchable> IElementArborscentRecherchable.ElementArbreEnfants =>
        (this as ChampGroupeDestinationVM)?.Liste ?? (IEnumerable<IElementArborscentRecherchable>)new List<IElementArborscentRecherchable>();

    /// <summary>
    /// Write-only: a search that brings an item into view opens it by setting IsOuvert.
    /// </summary>
    bool IElementBringIntoView.IsExpanded
    {
        set => IsOuvert = value;
    }

    /// <summary>
    /// Starts true, so every item shows as found before any search has run.
    /// </summary>
    private bool _isTrouved = true;

    public bool IsTrouved
    {
        get => _isTrouved;
        set
        {
            if (_isTrouved == value) return;
            _isTrouved = value;
            OnPropertyChanged(IsTrouvedPropertyName);
        }
    }

    /// <summary>
    /// Kept apart from IsTrouved so a group can stay visible because a descendant matched; it also
    /// starts true.
    /// </summary>
    private bool _isTrouvedOuEnfantTrouve = true;

    public bool IsTrouvedOuEnfantIsTrouved
    {
        get => _isTrouvedOuEnfantTrouve;
        set
        {
            if (_isTrouvedOuEnfantTrouve == value) return;
            _isTrouvedOuEnfantTrouve = value;
            OnPropertyChanged(IsTrouvedOuEnfantIsTrouvedPropertyName);
        }
    }

    public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
    {
        // A blank search matches every item, groups included.
        if (string.IsNullOrWhiteSpace(recherche)) return true;

        // A non-blank search never matches a group by its own name.
        if (this is ChampGroupeDestinationVM) return false;

        // Containment ignores case, so a field named "DateCreation" matches "date".
        return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    /// <summary>
    /// True when the bound field's inheritance marks the item as locked.
    /// </summary>
    public bool IsHerited => ObjetBinded.Heritage.IsItemVerrouilled;
}
