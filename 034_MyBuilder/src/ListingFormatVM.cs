/*
 * Edits the formats used to lay out a listing: it keeps a fixed set of FormatVM cells, each tied
 * to one part of the owner's FormatListing and to the matching default from the selected report
 * model. The constructor reads the model name, assignment option, header option and striping flag
 * from the owner. CreerFormats rebuilds the cells, and MettreAJourDispositionFiltre then places
 * the header label and value cells for the chosen header layout. IsZebrage switches which detail
 * cells are visible. Loading or resetting a format rebuilds or reapplies the cells and then sets
 * IsZebrage again.
 */
using System.Collections.ObjectModel;
using System.Linq;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

/// <summary>
///     ViewModel de gestion des <see cref="Format" /> de la mise en forme d'un listing.
/// </summary>
internal sealed partial class ListingFormatVM : FormatBaseDC
{
    private readonly FormatListing _FormatListing;
    private readonly IFormatListingOwner _FormatListingOwner;

    /// <summary>
    /// Name string passed to OnPropertyChanged by the IsZebrage setter, computed once by the static
    /// constructor.
    /// </summary>
    private static readonly string _PropIsZebrageNom;

    /// <summary>
    /// Read by CreerFormats to decide which of the overlapping detail cells is visible.
    /// </summary>
    private bool _IsZebrage;

    /// <summary>
    ///     Constructeur.
    /// </summary>
    /// <param name="formatListingOwner">Objet proriétaire.</param>
    /// <param name="preferenceBuilder">Préférences du builder.</param>
    public ListingFormatVM(
        IFormatListingOwner formatListingOwner,
        IOwnerGraphiqueVM ownerGraphiqueVM,
        PreferenceBuilder preferenceBuilder,
        ManagerProjetClient managerProjet,
        bool readOnly)
        : base(ownerGraphiqueVM, preferenceBuilder, managerProjet, readOnly)
    {
        _FormatListing = formatListingOwner.FormatListing;
        _FormatListingOwner = formatListingOwner;

        _SelectedNomFormatReport = _FormatListingOwner.FormatListing.NomModeleFormat;
        // FirstOrDefault gives null when no option matches the owner's value.
        _AffectationFormat = StaticOptionLists
            .AffectationFormats.FirstOrDefault(v => v.Valeur == _FormatListingOwner.AffectationFormat);
        // May be null in the same way; MettreAJourDispositionFiltre returns early in that case.
        _Entete = StaticOptionLists.DispositionHeaderOptions.FirstOrDefault(v => v.Valeur == _FormatListingOwner.DispositionEntete);

        _IsZebrage = _FormatListingOwner.FormatListing.IsFormatZebre;
    }

    /// <summary>
    /// Builds by hand the expression tree for p =&gt; p.IsZebrage and hands it to ReflexionHelper
    /// to get the member name string.
    /// </summary>
    static ListingFormatVM()
    {
        System.Linq.Expressions.ParameterExpression p = System.Linq.Expressions.Expression.Parameter(typeof(ListingFormatVM));
        _PropIsZebrageNom = ReflexionHelper<ListingFormatVM>.GetNomMembreAvecAjout<bool>(
            System.Linq.Expressions.Expression.Lambda<System.Func<ListingFormatVM, bool>>(
                System.Linq.Expressions.Expression.Property(p, typeof(ListingFormatVM)
                    .GetMethod("get_" + nameof(IsZebrage), new System.Type[0])!), p));
    }

    /// <summary>
    ///     <c>True</c> si listing avec zébrage sur les formats de lignes.
    /// </summary>
    public bool IsZebrage
    {
        get => _IsZebrage;
        // There is no equality check, so every assignment notifies, updates the detail lines and
        // clears the selection, even when the value is unchanged.
        set
        {
            _IsZebrage = value;
            OnPropertyChanged(_PropIsZebrageNom);
            MettreAJourLignesDetail(value);
            _SelecteurFormats.Deselectionner(true);
        }
    }

    /// <summary>
    ///     Met à jour les formats du moteur avec les formats normaux ou ceux par défaut.
    /// </summary>
    /// <param name="normaux"><c>True</c> pour les formats normaux, otherwise, les formats par défaut.</param>
    protected override void CreerFormats(bool normaux)
    {
        // Clearing keeps the same collection instance, so anything already bound to _Formats still
        // sees the rebuilt cells.
        if (_Formats == null)
        {
            _Formats = new ObservableCollection<FormatVM>();
        }
        else
        {
            _Formats.Clear();
        }

        // Supplies the FormatParDefaut of each cell, taken from the currently selected report
        // model.
        var formatParDefaut = FormatReports.GetFormatListing(GetSelectedNomFormatReport());

        // The integer arguments place the cell on the preview grid; the two header cells get their
        // placement overwritten by MettreAJourDispositionFiltre at the end.
        _Formats.Add(new FormatVM(_FormatListing.TitreReport, EnumDisposition.Titre,
            formatParDefaut.TitreReport, normaux, _SelecteurFormats, 0, 0, 3, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.LibelleEntete, EnumDisposition.LibelleEntete,
            formatParDefaut.LibelleEntete, normaux, _SelecteurFormats, 2, 0, 1, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.ValeurEntete,
            EnumDisposition.ValeurEntete, formatParDefaut.ValeurEntete, normaux, _SelecteurFormats, 2, 1, 1, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.LibelleListing,
            EnumDisposition.EnteteListing, formatParDefaut.LibelleListing, normaux, _SelecteurFormats, 5, 0, 3, 1, false, false));
        // Detail rows 6 and 8 always use the even-line format. Rows 7 and 9 each hold two
        // overlapping cells, an even one shown without striping and an odd one shown with it. With
        // IsZebrage true the rows read even, odd, even, odd.
        _Formats.Add(new FormatVM(_FormatListing.Ligne1Listing, EnumDisposition.DetailPair,
            formatParDefaut.Ligne1Listing, normaux, _SelecteurFormats, 6, 0, 3, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.Ligne1Listing, EnumDisposition.DetailPair,
            formatParDefaut.Ligne1Listing, normaux, _SelecteurFormats, 7, 0, 3, 1, false, false) { IsVisible = !_IsZebrage });
        _Formats.Add(new FormatVM(_FormatListing.Ligne2Listing,EnumDisposition.DetailImpair,
            formatParDefaut.Ligne2Listing, normaux, _SelecteurFormats, 7, 0, 3, 1, false, false) { IsVisible = _IsZebrage });
        _Formats.Add(new FormatVM(_FormatListing.Ligne1Listing, EnumDisposition.DetailPair,
            formatParDefaut.Ligne1Listing, normaux, _SelecteurFormats, 8, 0, 3, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.Ligne1Listing, EnumDisposition.DetailPair,
            formatParDefaut.Ligne1Listing, normaux, _SelecteurFormats, 9, 0, 3, 1, false, false) { IsVisible = !_IsZebrage });
        _Formats.Add(new FormatVM(_FormatListing.Ligne2Listing,EnumDisposition.DetailImpair,
            formatParDefaut.Ligne2Listing, normaux, _SelecteurFormats, 9, 0, 3, 1, false, false) { IsVisible = _IsZebrage});
        _Formats.Add(new FormatVM(_FormatListing.SousTotalListing,
            EnumDisposition.SousTotal, formatParDefaut.SousTotalListing, normaux, _SelecteurFormats, 10, 0, 3, 1, false, false));
        _Formats.Add(new FormatVM(_FormatListing.TotalListing, EnumDisposition.Total,
            formatParDefaut.TotalListing, normaux, _SelecteurFormats, 12, 0, 3, 1, false, false));
        // Must run after the list is filled, because it looks up the header cells with First.
        MettreAJourDispositionFiltre(Entete);
    }

    /// <inheritdoc />
    protected override GroupePersistantDico GetGroupePersistantDico()
    {
        // A fixed identifier names the persisted group.
        GroupePersistantDico groupePersistantDico = new GroupePersistantDico("{669E242D-184F-4730-B264-D61D955B90B2}");
        var f = new FormatListing();
        // The new FormatListing goes through the undo/redo manager, together with the owner,
        // before it is saved into the group.
        UndoRedoManager.Do(CreerUndoRedoPourModification(f, _FormatListingOwner));
        f.Enregistrer(groupePersistantDico, EnumEnregistrerArgs.Defaut);
        return groupePersistantDico;
    }

    /// <inheritdoc />
    protected override void FinaliserOuvertureFormatComplet(GroupePersistantDico groupePersistantDico, bool valeurParDefaut)
    {
        // Copying the model defaults first and then calling Charger lays the stored group over a
        // known base.
        _FormatListing.Copy(FormatReports.GetFormatListing(GetSelectedNomFormatReport()), CopyArgs.Defaut);
        _FormatListing.Charger(groupePersistantDico, EnumEnregistrerArgs.Defaut, valeurParDefaut);
        CreerFormats(false);
        // Goes through the setter rather than the field, so notification, detail-line update and
        // deselection follow the loaded value.
        IsZebrage = _FormatListing.IsFormatZebre;
        ParametreFormatVM.RefreshAllProperties();
    }

    /// <inheritdoc />
    protected override void MettreAJourDispositionFiltre(NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>? entete)
    {
        // Null when the owner's header value matched no option in the constructor.
        if (entete == null) return;

        // First throws if the cell is absent; CreerFormats always adds both header cells.
        var f = _Formats.First(f => f.Disposition == EnumDisposition.LibelleEntete);
        var f2 = _Formats.First(f => f.Disposition == EnumDisposition.ValeurEntete);
        switch (entete.Valeur)
        {
            // Label and value are stacked in column 0, on rows 2 and 3.
            case EnumDispositionEnteteTableau.GaucheParDefaut:
                f.Ligne = 2;
                f.Colonne = 0;
                f.EtendueLigne = 1;
                f.EtendueColonne = 1;
                f.IsVisible = true;
                f.Libelle = DispositionHelper.GetLibelle(f.Disposition);
                f2.Ligne = 3;
                f2.Colonne = 0;
                f2.EtendueLigne = 1;
                f2.EtendueColonne = 1;
                f2.IsVisible = true;
                f2.Libelle = DispositionHelper.GetLibelle(f2.Disposition);
                break;
            // Label and value sit side by side on row 2, in columns 0 and 1.
            case EnumDispositionEnteteTableau.Aplat:
                f.Ligne = 2;
                f.Colonne = 0;
                f.EtendueLigne = 1;
                f.EtendueColonne = 1;
                f.IsVisible = true;
                f.Libelle = DispositionHelper.GetLibelle(f.Disposition);
                f2.Ligne = 2;
                f2.Colonne = 1;
                f2.EtendueLigne = 1;
                f2.EtendueColonne = 1;
                f2.IsVisible = true;
                f2.Libelle = DispositionHelper.GetLibelle(f2.Disposition);
                break;
            // Only the label cell stays visible, with a translated label replacing the disposition
            // label; the value cell is hidden.
            case EnumDispositionEnteteTableau.Table:
                f.Ligne = 2;
                f.Colonne = 0;
                f.EtendueLigne = 1;
                f.EtendueColonne = 1;
                f.IsVisible = true;
                f.Libelle = Traduction.rs_LibelleValeur;
                f2.IsVisible = false;
                break;
            default:
                // Any other enum value is rejected.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <inheritdoc />
    protected override void ResetFormats(bool valeurParDefaut)
    {
        var f = new FusionneurFormat();
        // First throws if no theme has the default translated value.
        if (valeurParDefaut) SelectedTheme = Themes.First(t => t.Valeur == Traduction.rs_defaut);

        foreach (var fv in _Formats)
        {
            // With defaults requested, each cell's model default is merged with the builder
            // preference for the same disposition. Otherwise the model default is applied as is.
            var formatResultat = valeurParDefaut
                ? f.Fusionner(fv.FormatParDefaut, _PreferenceBuilder.FormatListing.GetFormat(fv.Disposition), true)
                : fv.FormatParDefaut;
            fv.ApplyFormat(formatResultat);
        }

        // Striping follows the builder preferences when resetting to defaults, otherwise the
        // selected report model.
        if (valeurParDefaut)
        {
            IsZebrage = _PreferenceBuilder.FormatListing.IsFormatZebre;
        }
        else
        {
            var fp = FormatReports.GetFormatListing(GetSelectedNomFormatReport());
            IsZebrage = fp.IsFormatZebre;
        }
    }

    /// <inheritdoc />
    public override bool IsTableauCroise => false;
}
