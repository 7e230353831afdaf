using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.ChampOwner;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele;
using MyData.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
{
    internal UndoRedoBase CreateFormuleUndo(string p_description, bool p_isMajNom)
    {
        var undos = GetChampsDestination().Select(x => new ModifierDescriptionChampAction(x, x.Description, p_description, x.Nom, constructionModele, false)).OfType<UndoRedoBase>().ToList();
        if (p_isMajNom)
        {
            // Fields whose mask carries an alert are left out of the name batch, so only their
            // description action is recorded.
            var champs = GetChampsDestination().Where(x => !x.ObjetBinded.Masque.IsAvecAlerte).ToList();
            var noms = champs.Select(x => x.ObjetBinded.Nom).ToList();
            // One description value is repeated per kept field so the value list lines up index
            // for index with the name list.
            undos.AddRange(PropertyBatchFactory<string>.CreateBatch(noms, EnumTypeModifictation.Description, champs.Select(x => p_description).ToList(), projetData));
        }

        // Change items are added after the batch so the composite undoes the description and name
        // updates together with them.
        AddChangeUndoItems(undos, false, true, false, false, false, false);
        return new ChampFormulaCompositeUndo(
            undos,
            IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationDescriptionSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationDescriptionSurPlusieursChamps,
            GetChampsDestination().Select(x => x.ObjetBinded),
            p_description,
            ChampFormulaCompositeUndo.UndoScopeToken.Description);
    }

    /// <summary>
    /// Returns the mask only when all destination fields share one value, using the mask's own
    /// equality; with mixed masks, or with no destination fields, it returns null.
    /// </summary>
    private MasqueAffichage? GetCommonMasque()
        => GetChampsDestination().Select(x => x.ObjetBinded.Masque).Distinct().Count() != 1 ? null : GetChampsDestination().First().ObjetBinded.Masque;

    private void ApplyMasqueAffichage(MasqueAffichage p_masque)
    {
        // The guard compares against the mask shared by every destination field; when the fields
        // differ, GetCommonMasque is null and the new mask is always applied.
        if (GetCommonMasque() is not null && GetCommonMasque()!.Equals(p_masque)) { return; }
        if (p_masque is not null)
        {
            undoRedoManager.AjouterEtDo(CreateMasqueAffichageUndo(p_masque, true));
        }
    }

    internal UndoRedoBase CreateMasqueAffichageUndo(MasqueAffichage p_masque, bool p_isMajNom)
    {
        var undos = GetChampsDestination().Select(x => new MasqueAffichageChangeAction(x, x.ObjetBinded.Masque, p_masque, x.Nom, constructionModele, false)).ToList<UndoRedoBase>();
        if (p_isMajNom)
        {
            var champs = GetChampsDestination().Where(x => !x.ObjetBinded.Masque.IsAvecAlerte).ToList();
            var noms = champs.Select(x => x.ObjetBinded.Nom).ToList();
            undos.AddRange(PropertyBatchFactory<MasqueAffichage>.CreateBatch(noms, EnumTypeModifictation.Masque, champs.Select(x => p_masque).ToList(), projetData));
        }

        AddChangeUndoItems(undos, false, false, false, false, false, true);
        return new UndoRedoComposite(
            undos,
            IsUnSeulChampSelected ? string.Format(Traduction.rs_ChangerMasqueAffichage, SelectedChampUnique.Nom) : Traduction.rs_ChangerMasqueAffichagePlusieursChamps,
            (System.Action)null!);
    }

    internal void ApplyCommonMasque()
        => RefreshMasqueProperties(GetCommonMasque());

    private void RefreshMasqueProperties(MasqueAffichage p_masque)
    {
        RefreshMasqueLists(p_masque);
        OnPropertyChanged(categorieMasqueName);
        OnPropertyChanged(decimaleMasqueName);
        OnPropertyChanged(deviseMasqueName);
    }

    private void RefreshMasqueLists(MasqueAffichage p_masque)
    {
        // The decimal and currency lists depend on the category, so both are rebuilt whenever the
        // mask changes; callers must pass a non-null mask.
        var categorie = p_masque.ToEnumMasqueCategorie(EditeurRUI.Produit);
        DecimaleMasques.Clear();
        DecimaleMasques.AddRange(categorie.GetMasqueDecimales().Select(x => new NommableValeurVM<EnumMasqueDecimale>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()), null)));

        DeviseMasques.Clear();
        DeviseMasques.AddRange(categorie.GetMasqueDevises().Select(x => new NommableValeurVM<EnumMasqueDevise>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()), null)));
    }

    private void ApplyMasqueFromParts(EnumMasqueCategorie p_categorie, EnumMasqueDecimale? p_decimale, EnumMasqueDevise? p_devise)
         => ApplyMasqueAffichage(ConversionMasqueAffichageHelper.GetMasqueCorrespondant(p_categorie, p_decimale, p_devise, null));

    public NommableValeurVM<EnumMasqueCategorie>? CategorieMasque
    {
        get => GetCommonMasque() is null ? null : CollectionProprieteChamp.CategoriesMasquesAffichage.FirstOrDefault(p_item => p_item.Valeur == GetCommonMasque()!.ToEnumMasqueCategorie(EditeurRUI.Produit));
        set
        {
            if (value is not null)
            {
                var categorie = value.Valeur;
                // Decimals and currency are carried over from the current common mask so that
                // changing only the category keeps them; with mixed masks both stay null.
                var decimale = GetCommonMasque()?.TypeMasque.ToEnumMasqueDecimale();
                var devise = GetCommonMasque()?.TypeMasque.ToEnumMasqueDevise();
                ApplyMasqueFromParts(categorie, decimale, devise);
            }

            OnPropertyChanged(categorieMasqueName);
        }
    }

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> DecimaleMasques => decimaleMasquesItems;
    public NommableValeurVM<EnumMasqueDecimale>? DecimaleMasque
    {
        get => DecimaleMasques.FirstOrDefault(p_item => p_item.Valeur == GetCommonMasque()?.TypeMasque.ToEnumMasqueDecimale());
        set
        {
            if (value is not null)
            {
                // The category is read with a null-forgiving operator, so this setter assumes the
                // fields share a mask, as the decimal list is only filled from a common mask.
                var categorie = GetCommonMasque()!.ToEnumMasqueCategorie(EditeurRUI.Produit);
                var decimale = (EnumMasqueDecimale?)value.Valeur;
                var devise = GetCommonMasque()?.TypeMasque.ToEnumMasqueDevise();
                ApplyMasqueFromParts(categorie, decimale, devise);
            }

            OnPropertyChanged(decimaleMasqueName);
        }
    }

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> DeviseMasques => deviseMasquesItems;
    public NommableValeurVM<EnumMasqueDevise>? DeviseMasque
    {
        get => DeviseMasques.FirstOrDefault(p_item => p_item.Valeur == GetCommonMasque()?.TypeMasque.ToEnumMasqueDevise());
        set
        {
            if (value is not null)
            {
                // As with the decimal setter, this assumes a common mask exists when a currency is
                // chosen.
                var categorie = GetCommonMasque()!.ToEnumMasqueCategorie(EditeurRUI.Produit);
                var decimale = GetCommonMasque()?.TypeMasque.ToEnumMasqueDecimale();
                var devise = (EnumMasqueDevise?)value.Valeur;
                ApplyMasqueFromParts(categorie, decimale, devise);
            }

            OnPropertyChanged(deviseMasqueName);
        }
    }

    public string? Formule
    {
        get
        {
            if (!IsUnSeulChampSelected || SelectedChampUnique is null)
            {
                return null;
            }
            else if (projetData.ConstructionModele.IsProprietesChampsVerrouilled)
            {
                return string.Format(Traduction.rs_FormuleChampPasAccessibleDansExtension);
            }

            // When the formula's stored language differs from the user's language, it is
            // translated in place before being shown, and the related properties are raised again
            // only if that translation succeeded.
            var langue = constructionModele.SelecteurProprieteLangue.ObjetBinded;

            if (langue != SelectedChampUnique.ObjetBinded.TexteFormule.Langue && SelectedChampUnique.ObjetBinded.TexteFormule.SetLangueEtTraduire(langue).IsOperationReussie)
            {
                RefreshFormuleProperties();
            }

            // Stored identifiers are turned into field names for display.
            return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                SelectedChampUnique.ObjetBinded.TexteFormule,
                new ContainerGenerateurIdentifiantChamp(constructionModele.ObjetBinded),
                EnumSensTraductionChamp.IdentifiantVersNom,
                constructionModele.ObjetBinded.GetProjet());
        }
    }

    internal void RefreshFormuleProperties()
    {
        OnPropertyChanged(formuleName);
        OnPropertyChanged(formuleSqlName);
        OnPropertyChanged(formuleLangueName);
        OnPropertyChanged(fixerTrisName);

        if (IsUnSeulChampSelected)
        {
            champVerifier.Verifier();
        }

        // Calculated fields are added to the transformed list once each; fields that are no longer
        // calculated are removed, which does nothing if they were absent.
        foreach (var champ in GetChampsDestination())
        {
            if (champ.IsChampCalcule()) { if (!constructionModele.ChampsTransformed.Contains(champ)) { constructionModele.ChampsTransformed.Add(champ); } }
            else { constructionModele.ChampsTransformed.Remove(champ); }
        }
        constructionModele.RafraichirChampsTransformed();
    }

    public bool IsFormuleSQL
    {
        get
        {
#if AUTRE_VERSION_CHAMP_CONSTANT
            // A constant field anywhere in the selection makes the whole selection non-SQL.
            if (GetChampsDestination().Any(x => x.ObjetBinded is ConstanteChampOwner))
            {
                return false;
            }
#endif

            var isTraductionSqlPossible = constructionModele.ObjetBinded.IsTraductionSQLPossible(EnumTypeExecution.Sql);
            // SQL is reported only for a primary model where the model and every destination
            // field's formula can be translated to SQL.
            return constructionModele.ObjetBinded.GetTypeModele() is EnumTypeModele.Simple
                && GetChampsDestination().All(p_champ => isTraductionSqlPossible && p_champ.ObjetBinded.IsCompatibleSQL(EnumTypeExecution.Sql, isTraductionSqlPossible));
        }
    }

    public ObservableCollection<ItemListeVM<EnumTri>> Tris => primarySortOptions;
    public ObservableCollection<ItemListeVM<EnumTri>> TrisPourBuilder => secondarySortOptions;

    public ItemListeVM<EnumTri>? Tri
    {
        get
        {
            // A sort type is shown only when every field shares it; mixed sorts give null, which
            // matches no item and clears the selection.
            var typeTri = GetChampsDestination().Select(p_champ => p_champ.ObjetBinded.Tri.TypeTri).Distinct().Count() != 1 ? null : (EnumTri?)GetChampsDestination().First().ObjetBinded.Tri.TypeTri;
            return Tris.FirstOrDefault(p_item => p_item.Item == typeTri);
        }

        set
        {
            OnPropertyChanged(IsChampTypeTextePropertyName);
            if (value is not null)
            {
                var undo = BuildActionNonConformeUndo(value);
                undoRedoManager.AjouterEtDo(undo);
            }
        }
    }

    private UndoRedoComposite BuildActionNonConformeUndo(ItemListeVM<EnumTri> p_tri)
    {
        var undos = new List<UndoRedoBase>(GetChampsDestination().Select(p_champ => new TriModifier(p_champ, p_champ.ObjetBinded.Tri, p_champ.ObjetBinded.InstancierTri(p_tri.Item), p_champ.Nom, constructionModele, false)));
        AddChangeUndoItems(undos, false, false, false, false, false, false);
        var composite = new UndoRedoComposite(undos, IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationTriSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationTriSurPlusieursChamps, (System.Action)null!);
        // The composite raises this property again on do and undo, so the view follows the sort
        // change.
        composite.AjouterPropertyChanged(this, IsChampTypeTextePropertyName);
        return composite;
    }

    public ItemListeVM<EnumTri>? TriPourBuilder
    {
        get
        {
            // Only fields whose formula can be translated for the builder count toward the shared
            // builder sort; if none qualify, the result is null.
            var champs = GetChampsDestination().Where(p_champ => p_champ.ObjetBinded.IsCompatibleSQL(EnumTypeExecution.Report, constructionModele.ObjetBinded.IsTraductionSQLPossible(EnumTypeExecution.Report))).ToList();

            var typeTri = champs.Select(p_champ => p_champ.ObjetBinded.TriPourBuilder.TypeTri).Distinct().Count() != 1 ? null : (EnumTri?)champs.First().ObjetBinded.TriPourBuilder.TypeTri;
            return TrisPourBuilder.FirstOrDefault(p_item => p_item.Item == typeTri);
        }

        set
        {
            OnPropertyChanged(labelSortOrder);
            if (value is not null)
            {
                var undo = CreateTriPourBuilderUndo(value.Item);
                undoRedoManager.AjouterEtDo(undo);
            }
        }
    }

    private UndoRedoComposite CreateTriPourBuilderUndo(EnumTri p_tri)
    {
        // The builder sort is written to every destination field, including those that were left
        // out when reading the shared value.
        var undos = GetChampsDestination().Select(p_champ => new ChampSortModifier(p_champ, p_champ.ObjetBinded.TriPourBuilder.TypeTri, p_tri, p_champ.Nom, constructionModele, false)).ToList<UndoRedoBase>();
        AddChangeUndoItems(undos, false, false, false, false, false, false);
        var composite = new UndoRedoComposite(undos, IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationTriSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationTriSurPlusieursChamps, (System.Action)null!);
        composite.AjouterPropertyChanged(this, labelSortOrder);
        composite.AjouterPropertyChanged(this, labelSortField);
        return composite;
    }

    internal void RefreshTriPourBuilderProperties()
    {
        OnPropertyChanged(labelSortOrder);
        OnPropertyChanged(labelSortField);
    }

    /// <summary>
    /// True only when the shared builder sort is the last-index sort.
    /// </summary>
    public bool IsFixerValeursTrisPourBuilder => TriPourBuilder is not null && TriPourBuilder.Item == EnumTri.FixerValeur;

    public ObservableCollection<NommableValeurTraduisibleVM<EnumGeolocalisation>> ReferentielsLocalisations => localisationItems;
}
