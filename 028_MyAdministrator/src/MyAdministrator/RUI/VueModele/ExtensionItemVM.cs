/*
 * Wraps one business object in a tree node for an extension summary, exposing its name,
 * identifier, type and public status to a searchable tree view. The constructor recurses: folders,
 * dashboard groups and diffusion groups get one child node per listed element, and each child
 * receives this node as the parent it reports for bring-into-view, so the whole subtree is built
 * from the root object. Project items also get an import-conflict rule, checked once in the
 * constructor. Models also get two obsolescence rules, whose results drive IsObsolete. The
 * deletion, update, expansion and search-hit flags are plain state set by callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.DataAnnotations;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;
using IxbeRix.RUI.VueModele;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.BI.BI.Classe;
namespace MyAdministrator.RUI.VueModele;
internal sealed class ExtensionItemVM<T> : VueModeleBase<T>, IExtensionItemBaseVM, IElementArborscentRecherchable, IElementBringIntoView, IElementRecherchable, IRecherchable, INom, IICheckable, IMaintenableItem, IIdentifiable, INomComplet where T : INom, IIdentifiable
{
    /// <summary>
    /// Informational rules kept apart from base.Regles. Only Modele objects fill it, with two
    /// obsolescence rules; for any other object it stays empty.
    /// </summary>
    private readonly List<RegleBase> _ReglesInfo;

    /// <summary>
    /// Child nodes built at construction from the wrapped group's list; AddEnfant can append more
    /// later.
    /// </summary>
    private readonly MyObservableCollectionSimple<IExtensionItemBaseVM> _Enfants;

    private bool _IsASupprimer = false;

    private bool _IsAMettreAJour = false;

    private readonly IElementBringIntoView _IElementBringIntoView;

    private bool _IsExpanded = false;

    private bool _IsTrouved;

    private bool _IsTrouvedOuEnfantIsTrouved;

    public List<RegleBase> ReglesInfo => _ReglesInfo;

    public bool IsObsolete
    {
        get
        {
            // True only for a model where either obsolescence rule was not respected when verified
            // in the constructor; any other object is never obsolete.
            if (base.ObjetBinded is Modele)
            {
                return ReglesInfo.Any((RegleBase o) => (o is RegleModeleObsolete || o is RegleModeleContientChampObsolete) && !o.IsRespected);
            }
            return false;
        }
    }

    public bool IsASupprimer
    {
        get
        {
            return _IsASupprimer;
        }
        set
        {
            _IsASupprimer = value;
        }
    }

    public bool IsAMettreAJour
    {
        get
        {
            return _IsAMettreAJour;
        }
        set
        {
            _IsAMettreAJour = value;
        }
    }

    public EnumTypeItemExtensionVM TypeItem => IExtensionItemBaseVMHelper.ObjetBIToTypeItem(base.ObjetBinded);

    public bool IsItemPublic => IExtensionItemBaseVMHelper.ObjetBIIsPublic(base.ObjetBinded);

    public EnumTypeModele? ModeleType
    {
        get
        {
            if (!(base.ObjetBinded is Modele modele))
            {
                return null;
            }
            return MyKernel.BI.BI.MyEnum.EnumTypeModeleHelper.TypeModele(modele);
        }
    }

    public EnumChargementETL? ModeleTypeChargement
    {
        get
        {
            return (base.ObjetBinded as Modele)?.ChargementETL;
        }
    }

    public IEnumerable<IExtensionItemBaseVM> Enfants => _Enfants;

    /// <summary>
    /// An item marked for deletion no longer counts as part of the extension.
    /// </summary>
    public bool IsInExtension => !IsASupprimer;

    public bool IsVisibleDansLeResume => true;

    public IElementBringIntoView ParentBringIntoView => _IElementBringIntoView;

    public bool IsExpanded
    {
        get
        {
            return _IsExpanded;
        }
        set
        {
            _IsExpanded = value;
        }
    }

    public void AddEnfant(IExtensionItemBaseVM o)
    {
        _Enfants.Add(o);
    }

    /// <summary>
    /// Empty or null search text and unnamed objects never match. Otherwise case is ignored: "vent"
    /// matches "Ventes" as a substring, while with rechercheExacte only the whole name, such as
    /// "VENTES", would match.
    /// </summary>
    public bool IsMatchRecherche(string recherche, bool rechercheExacte = false)
    {
        if (string.IsNullOrEmpty(recherche) || Nom == null)
        {
            return false;
        }
        if (rechercheExacte)
        {
            return string.Equals(Nom, recherche, StringComparison.OrdinalIgnoreCase);
        }
        return Nom.IndexOf(recherche, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => _Enfants;

    public bool IsTrouved
    {
        get
        {
            return _IsTrouved;
        }
        set
        {
            _IsTrouved = value;
        }
    }

    public bool IsTrouvedOuEnfantIsTrouved
    {
        get
        {
            return _IsTrouvedOuEnfantIsTrouved;
        }
        set
        {
            _IsTrouvedOuEnfantIsTrouved = value;
        }
    }

    public string Nom => base.ObjetBinded.Nom;

    /// <summary>
    /// Nodes always read as checked, and as visible below; values assigned to either property are
    /// discarded.
    /// </summary>
    public bool IsChecked
    {
        get
        {
            return true;
        }
        set
        {
        }
    }

    public bool IsEnabled => true;

    public bool IsVisible
    {
        get
        {
            return true;
        }
        set
        {
        }
    }

    public string Identifiant => base.ObjetBinded.Identifiant;

    /// <summary>
    /// Falls back to the plain name when the wrapped object does not expose a full name.
    /// </summary>
    public string NomComplet
    {
        get
        {
            if (!(base.ObjetBinded is INomComplet nomComplet))
            {
                return base.ObjetBinded.Nom;
            }
            return nomComplet.NomComplet;
        }
    }

    public ExtensionItemVM(ExtensionResumeVM extensionResume, T o, IElementBringIntoView Parent)
        : base(o)
    {
        _ReglesInfo = new List<RegleBase>();
        _IElementBringIntoView = Parent;
        MyObservableCollectionSimple<IExtensionItemBaseVM> enfants;
        // Each group type yields children typed by its element type. Children are built eagerly,
        // so nested groups recurse down the whole tree before this node's collection is assigned.
        if (o is Dossier dossier)
        {
            enfants = new MyObservableCollectionSimple<IExtensionItemBaseVM>((from e in dossier.Liste
                                                                              select new ExtensionItemVM<ItemProjetBase>(extensionResume, e, this)).ToList());
        }
        else if (o is DashboardGroupe dashboardGroupe)
        {
            enfants = new MyObservableCollectionSimple<IExtensionItemBaseVM>((from e in dashboardGroupe.Liste
                                                                              select new ExtensionItemVM<DashboardBase>(extensionResume, e, this)).ToList());
        }
        else if (o is DiffusionGroupe diffusionGroupe)
        {
            enfants = new MyObservableCollectionSimple<IExtensionItemBaseVM>((from e in diffusionGroupe.Liste
                                                                              select new ExtensionItemVM<MyMessenger.BI.BI.Classe.DiffusionBase>(extensionResume, e, this)).ToList());
        }
        else
        {
            // Non-group objects are leaves with an empty but non-null collection, so Enfants can
            // be enumerated without a null check.
            enfants = new MyObservableCollectionSimple<IExtensionItemBaseVM>();
        }
        _Enfants = enfants;
        // Only project items get rules; any other object stops here with both rule lists empty.
        if (!(o is ItemProjetBase itemProjetBase))
        {
            return;
        }
        // The conflict rule checks the item against the administered project's object, and its
        // result goes into base.Regles, the base view model's rule list, not into ReglesInfo.
        RegleConflitImport regleConflitImport = new RegleConflitImport(extensionResume.ProjetAdministratorDC.ObjetBinded, itemProjetBase);
        regleConflitImport.Verifier();
        base.Regles.Add(regleConflitImport);
        if (!(o is Modele modele))
        {
            return;
        }
        // Both model rules are verified right away, so IsObsolete reflects the model as it was at
        // construction; nothing in this class runs them again.
        RegleModeleContientChampObsolete item = new RegleModeleContientChampObsolete(modele);
        ((RegleBase)item).Verifier();
        ReglesInfo.Add(item);
        RegleModeleObsolete item2 = new RegleModeleObsolete(modele);
        ((RegleBase)item2).Verifier();
        ReglesInfo.Add(item2);
    }
}
