/*
 * Wraps a project item as a selectable, expandable node in an import tree and checks it against
 * the destination project held in `ProjetData`. The constructor builds the import-conflict rule,
 * evaluates it once and registers it in `Regles`. For a `Modele` item it also builds and evaluates
 * two obsolescence rules, which are not added to `Regles`. `CreateItemVM` picks the concrete
 * subclass from the item type. The two name checks scan the destination project's model tree and
 * compare full names case-insensitively.
 */
using MyData.BI.Classe;
using IxbeRix.RUI.VueModele;
using MyException.FW;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MyAdministrator.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.Enum;
using System.Windows;
using GalroVik.FW.Interface;

namespace MyAdministrator.RUI.VueModele;

public abstract class ImportableItemProjetBaseVM  : VueModeleBase<ItemProjetBase>, IMyCompositeVM, IMyComposite, IOuvrable, ISelectable
{
    /// <summary>
    /// Property names are resolved once per type, so the setters below raise change notifications
    /// without doing reflection on every assignment.
    /// </summary>
    private static readonly string nomProprieteIsSelected = ReflexionHelper<ImportableItemProjetBaseVM>.GetNomMembreAvecAjout(vm => vm.IsSelected);
    private static readonly string nomProprieteIsOuvert = ReflexionHelper<ImportableItemProjetBaseVM>.GetNomMembreAvecAjout(vm => vm.IsOuvert);
    private static readonly string nomProprieteIsVisible = ReflexionHelper<ImportableItemProjetBaseVM>.GetNomMembreAvecAjout(vm => vm.IsVisible);

    private readonly ProjetData projetDataDC;
    private readonly RegleBase regleConflitImport;
    private readonly RegleModeleContientChampObsolete regleModeleContientChampObsolete;
    private readonly RegleModeleObsolete regleModeleObsolete;

    protected ImportableItemProjetBaseVM(ProjetData projetDataDC, ItemProjetBase item) : base(item)
    {
        this.projetDataDC = projetDataDC;
        
        regleConflitImport = new RegleConflitImport(this.projetDataDC, ObjetBinded);
        // The rule is checked before being added to `Regles`, so it already holds a result when it
        // is first exposed.
        RegleConflitImport.Verifier(); //On applique la régle une première fois
        Regles.Add(RegleConflitImport);
        
        //Dans le cas où l'on a un modèle, on traite aussi la régle d'obsolescence
        if (item is Modele modele)
        {
            // For any item that is not a `Modele`, these two fields stay null, so their public
            // properties return null and callers must test for that.
            regleModeleContientChampObsolete = new RegleModeleContientChampObsolete(modele);
            RegleModeleContientChampObsolete.Verifier();
            regleModeleObsolete = new RegleModeleObsolete(modele);
            RegleModeleObsolete.Verifier();
        }
    }

    /// <summary>
    /// Each subclass supplies its own child nodes, which lets callers walk the whole tree from its
    /// root.
    /// </summary>
    internal abstract IEnumerable<ImportableItemProjetBaseVM> EnumerateChildren();
    
    public RegleBase RegleConflitImport => regleConflitImport;
    public RegleModeleContientChampObsolete RegleModeleContientChampObsolete => regleModeleContientChampObsolete;
    public RegleModeleObsolete RegleModeleObsolete => regleModeleObsolete;

    /// <summary>
    /// Méthode de création des ImportableItemProjetBaseVM en recontruisant la vraie classe dérivée à partir de la classe
    /// représentée par l'élément.
    /// Cela force aussi à avoir le constructeur marqué comme protected car la classe dérivée ne doit pas être instanciée
    /// de manière autre
    /// </summary>
    internal static ImportableItemProjetBaseVM CreateItemVM(ProjetData projetDataDC, ItemProjetBase itemProjet)
    {
        // Modele maps to ModeleImportableVM, FichierSource to GroupeImportableVM and Dossier to
        // ProjetImportableVM; any other type throws ArgumentOutOfRangeException.
        return itemProjet.ItemProjetType switch
        {
            EnumItemProjetType.Modele => new ModeleImportableVM(projetDataDC, itemProjet),
            EnumItemProjetType.FichierSource => new GroupeImportableVM(projetDataDC, itemProjet),
            EnumItemProjetType.Dossier => new ProjetImportableVM(projetDataDC, itemProjet),
            _ => throw new ArgumentOutOfRangeException(),
        };
    }

    #region i

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // The notification is raised on every assignment, even when the value does not change.
            isSelected = value;
            OnPropertyChanged(nomProprieteIsSelected);
        }
    }

    public bool IsEcraseItemProjet
    {
        get
        {
            // Returning early for non-models keeps the `(Modele)` cast in `Test` from running on
            // other item types.
            if (ObjetBinded.ItemProjetType != EnumItemProjetType.Modele) return false;
            // Any destination model whose full name matches counts as a match, whatever its
            // identifier; for example, "A.B" against "a.b" gives true.
            var enumerer = ItemProjetHelper.EnumererArbreModele(projetDataDC).Any(Test);
            return enumerer;
        }
    }
    
    internal bool HasNameConflict()
    {
        if (ObjetBinded.ItemProjetType != EnumItemProjetType.Modele) return false;
        // Unlike `IsEcraseItemProjet`, the identifiers must also differ. A destination model with
        // the same name and the same identifier therefore counts as an overwrite but not as a
        // conflict.
        var enumerer = ItemProjetHelper.EnumererArbreModele(projetDataDC).Any(ModeleDestinationMartchModele);
        return enumerer;
    }

    private bool Test(Modele modeleDestination) => string.Equals(modeleDestination.NomComplet, ((ItemProjetBase) (Modele) ObjetBinded).NomComplet, StringComparison.OrdinalIgnoreCase);
    private bool ModeleDestinationMartchModele(Modele modeleDestination) => string.Equals(modeleDestination.NomComplet, ((ItemProjetBase) (Modele) ObjetBinded).NomComplet, StringComparison.OrdinalIgnoreCase) && (modeleDestination.Identifiant != ((ItemProjetBase) (Modele) ObjetBinded).Identifiant);

    public string Nom => ObjetBinded.Nom;
    public bool IsVerrouilled => ObjetBinded.IsVerrouilled;

    /// <summary>
    /// Nodes start out expanded and visible.
    /// </summary>
    private bool isOuvert = true;
    public bool IsOuvert
    {
        get => isOuvert;
        set
        {
            isOuvert = value;
            OnPropertyChanged(nomProprieteIsOuvert);
        }
    }

    /// <summary>
    /// The field is readonly and set to true, so `IsEnabled` is always true.
    /// </summary>
    private readonly bool isEnabled = true;
    public bool IsEnabled => isEnabled;

    private bool isVisible = true;
    public bool IsVisible
    {
        get => isVisible;
        set
        {
            isVisible = value;
            OnPropertyChanged(nomProprieteIsVisible);
        }
    }

    /// <summary>
    /// No parent group is ever exposed through this member.
    /// </summary>
    public IMyGroupe? Parent => null;

    #endregion
}
