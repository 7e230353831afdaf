/*
 * Holds one language's translations as a key-sorted, filterable list of key/value view models.
 * TraductionLangueVM builds that list once from a dictionary, then attaches a case-insensitive
 * text filter on key or value to the list's default WPF collection view. Lookups go through
 * Translate and edits or additions through SetTranslation. Each item raises a change notification
 * when its value is set, so bound views update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using MyCore.FW.Helper;

using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;

using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

/// <summary>
/// One translation pair: the key is fixed at construction, and only the value can change.
/// </summary>
public sealed class TraductionItemVM : VueModeleBase
{
    private readonly string cle;
    private string valeur;

    internal TraductionItemVM(string cle, string valeur)
    {
        this.cle = cle;
        this.valeur = valeur;
    }

	#region Propriétés

    #region Cle : string - Propriété
    /// <summary>
    /// Obtient la clé de traduction.
    /// </summary>
    public string Cle => cle;
    #endregion

    #region Valeur : string - Propriété
    public string Valeur
    {
        get => valeur;
        set
        {
            valeur = value;
            // Notifies on every assignment, even when the new value equals the old one, because
            // there is no equality check.
            OnPropertyChanged(CleValeur);
        }
    }

    /// <summary>
    /// Computed once, when the type is first used, from a lambda that names the property.
    /// </summary>
    public static readonly string CleName = ReflexionHelper<TraductionItemVM>.GetNomMembreAvecAjout(x => x.Cle);
    private static readonly string CleValeur = ReflexionHelper<TraductionItemVM>.GetNomMembreAvecAjout(x => x.Valeur);
    #endregion

    #endregion
}

public sealed class TraductionLangueVM : VueModeleBase, IIdentifiable
{
    #region Fields

    /// <summary>
    /// Filtered view over Traductions. valeurFiltre holds the text its predicate reads, and null
    /// means every item is shown.
    /// </summary>
    private readonly ICollectionView? _traductionFiltreView;
    private string? valeurFiltre;
    #endregion

    #region Constructeur

    /// <summary>
    /// The dictionary is enumerated only here, so later changes to it do not reach Traductions.
    /// </summary>
    public TraductionLangueVM(string identifiant, string nomLangue, Dictionary<string, string> traduction)
    {
        _Identifiant = identifiant;
        this.nomLangue = nomLangue;

        // directement dans le constructeur pour éviter que le tri soit déclenché pour chaque item ajouté.
        Traductions = new MyObservableCollectionSimple<TraductionItemVM>(traduction
                                                                            .OrderBy(t => t.Key)
                                                                            .Select(t => new TraductionItemVM(t.Key, t.Value))
                                                                        );

        // WPF controls bound directly to Traductions share this default view, so the filter
        // attached below applies to them.
        _traductionFiltreView = CollectionViewSource.GetDefaultView(Traductions);
        // An item is kept when its key or its value contains the filter text, ignoring case. For
        // example, filter "nom" keeps an item with key "NomClient" or with value "Prénom".
        _traductionFiltreView.Filter += x => valeurFiltre is null
                                            || ((TraductionItemVM)x).Cle?.Contains(valeurFiltre, StringComparison.OrdinalIgnoreCase) == true
                                            || ((TraductionItemVM)x).Valeur?.Contains(valeurFiltre, StringComparison.OrdinalIgnoreCase) == true;
    }
    #endregion

    #region Propriétés

    #region Traductions : ObservableCollection<TraductionItemVM> - Propriété

    public MyObservableCollectionSimple<TraductionItemVM> Traductions { get; }

    #endregion

    #region NomLangue : string - Propriété

    public static readonly string NomLangueName = ReflexionHelper<TraductionLangueVM>.GetNomMembreAvecAjout(x => x.NomLangue);

    private string nomLangue;
    public string NomLangue
    {
        get => nomLangue;
        set
        {
            nomLangue = value;
            OnPropertyChanged(NomLangueName);
        }
    }
    #endregion

    #region Indentifiant : string - Propriété
    /// <summary>
    /// Set once in the constructor, and serves as the IIdentifiable identifier.
    /// </summary>
    private readonly string _Identifiant;
    public string Identifiant => _Identifiant;
    #endregion

    #region SelectedTraduction : TraductionItemVM - Propriété

    private TraductionItemVM _SelectedTraduction;
    public TraductionItemVM SelectedTraduction
    {
        get => _SelectedTraduction;
        set
        {
            _SelectedTraduction = value;
            OnPropertyChanged(SelectedTraductionName);
        }
    }

    private static readonly string SelectedTraductionName = ReflexionHelper<TraductionLangueVM>.GetNomMembreAvecAjout(x => x.SelectedTraduction);
    #endregion

    #region IsInEdition : bool - Propriété

    private bool _IsInEdition;
    public bool IsInEdition
    {
        get => _IsInEdition;
        set
        {
            _IsInEdition = value;
            OnPropertyChanged(IsInEditionName);
        }
    }

    private static readonly string IsInEditionName = ReflexionHelper<TraductionLangueVM>.GetNomMembreAvecAjout(x => x.IsInEdition);
    #endregion

    #endregion

    #region Méthodes

    /// <summary>
    /// Linear scan for an exact, case-sensitive key match. An unknown key returns an empty string
    /// rather than null.
    /// </summary>
    internal string Translate(string cle)
    {
        TraductionItemVM? traduction = Traductions.FirstOrDefault(x => x.Cle == cle);
        return traduction is not null
            ? traduction.Valeur
            : string.Empty;
    }

    /// <summary>
    /// The text is stored before Refresh because Refresh re-runs the filter predicate, and that
    /// predicate reads valeurFiltre.
    /// </summary>
    internal void ApplyFilter(string filtre)
    {
        valeurFiltre = filtre;
        _traductionFiltreView?.Refresh();
    }

    /// <summary>
    /// A key that already exists has its value replaced in place, which raises that item's
    /// notification. Any other key is added as a new item.
    /// </summary>
    internal void SetTranslation(string cle, string valeur)
    {
        TraductionItemVM? traduction = Traductions.GetByNomOrDefault(cle, x => x.Cle);
        if (traduction is null)
            Traductions.Add(new TraductionItemVM(cle, valeur));
        else
            traduction.Valeur = valeur;
    }
    #endregion
}
