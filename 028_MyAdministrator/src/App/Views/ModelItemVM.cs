/*
 * View model for one Modele shown as a node under a FolderNodeVM, whose children are its
 * destination fields, loaded on demand. Before the model is loaded, the node holds a single
 * placeholder field. Opening the node directly, by selecting it, or through IElementBringIntoView
 * calls ChargerChamps. ChargerChamps loads the model through SourceProjetClient and refills Liste
 * in place. Two warning rules are attached at construction. The second part supports tree search:
 * IsMatchRecherche tests the node, ElementArbreEnfants hands the fields to the search, and the
 * IsTrouved flags receive its results and notify the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Regle;

namespace App.Views;

internal sealed partial class ModelItemVM : SelectedBaseVM<Modele>, INom, IMyGroupeVM, IMyCompositeVM, IMyComposite, IOuvrable, IMyGroupe, IElementArborscentRecherchable, IElementBringIntoView, IElementRecherchable, IRecherchable, IIdentifiable
{
    private readonly ISelecteur selecteurDestination;
    private readonly SourceProjetClient sourceProjetClient;

    internal ModelItemVM(Modele p_modele, ISelecteur p_selecteurDestination, FolderNodeVM p_parent, SourceProjetClient p_sourceProjetClient) 
        : base(p_modele, p_selecteurDestination)
    {
        this.selecteurDestination = p_selecteurDestination;
        this.parent = p_parent;

        this.sourceProjetClient = p_sourceProjetClient;

        if (this.ObjetBinded.IsCharged)
        {
            // A model that is already loaded gets its fields converted right away, so opening it
            // later calls no loader.
            this.liste = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(
                this.ObjetBinded.ChampDestinations, this.selecteurDestination, this, null);
        }
        else
        {
            // Unloaded model: one placeholder field built on an empty Champ stands in until
            // ChargerChamps replaces it.
            this.liste = new MyObservableCollectionSimple<SelectedChampBaseVM>([
                new SelectedChampVM(new Champ(string.Empty, string.Empty, string.Empty, null, this.ObjetBinded), null, null, this)]);
        }

        this.regleModeleObsolete = new RegleModeleObsolete(this.ObjetBinded);
        this.Avertissements.Add(this.GetRegleModeleObsolete());

        this.regleElementObsoleteInvisible = new RegleElementObsoleteInvisible(this.ObjetBinded);
        this.Avertissements.Add(this.GetRegleElementObsoleteInvisible());
    }

    #region Regle/unregister
    private readonly RegleModeleObsolete regleModeleObsolete;
    private RegleModeleObsolete GetRegleModeleObsolete() => this.regleModeleObsolete;

    private readonly RegleElementObsoleteInvisible regleElementObsoleteInvisible;
    private RegleElementObsoleteInvisible GetRegleElementObsoleteInvisible() => this.regleElementObsoleteInvisible;
    #endregion

    #region Proprietes/unregister
    private readonly ObservableCollection<SelectedChampBaseVM> liste;
    public ObservableCollection<SelectedChampBaseVM> Liste => this.liste;

    IList IMyGroupe.Liste => this.Liste;

    public string Nom => this.ObjetBinded.NomComplet;

    public string Identifiant => this.ObjetBinded.Identifiant;

    public EnumChargementETL ChargementETL => this.ObjetBinded.ChargementETL;

    public EnumTypeModele TypeModele

        => this.ObjetBinded.GetTypeModele();

    public override bool IsSelected
    {
        get => base.IsSelected;
        set
        {
            base.IsSelected = value;
            if (value)
            {
                // Selecting a node also opens it, and so loads its fields.
                this.IsOuvert = true;
            }
        }
    }

    public override bool IsOuvert
    {
        get => base.IsOuvert;
        set
        {
            // Fields are loaded before the base value changes, so anything reacting to the base
            // open state finds Liste already filled. If loading fails, the node still opens and
            // keeps the placeholder.
            if (value)
            {
                this.ChargerChamps();
            }

            base.IsOuvert = value;
        }
    }

    private readonly FolderNodeVM parent;
    IMyGroupe IMyComposite.Parent => this.parent;
    #endregion

    #region Interface
    IElementBringIntoView IElementBringIntoView.ParentBringIntoView => this.parent;

    /// <summary>
    /// Expanding through this interface goes through IsOuvert, so it loads the fields like a manual
    /// open.
    /// </summary>
    bool IElementBringIntoView.IsExpanded { set => this.IsOuvert = value; }
    #endregion

    #region Fonction/unregister
    private void ChargerChamps()
    {
        if (!this.ObjetBinded.IsCharged)
        {
            var retour = this.sourceProjetClient.ChargerModeleEtConnexion(this.ObjetBinded);

            // On failure the error is shown and Liste keeps its placeholder. The next open calls
            // the loader again while IsCharged stays false.
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);

                return;
            }

            // Liste is readonly and refilled in place, so views bound to it keep the same
            // collection and see the clear and the additions.
            this.Liste.Clear();
            this.Liste.AddRange(SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(
                this.ObjetBinded.ChampDestinations, this.selecteurDestination, this, null));
        }
    }
    #endregion
}

#region Filtre
internal sealed partial class ModelItemVM
{
    /// <summary>
    /// Property names are resolved once from the expressions and reused for change notifications.
    /// </summary>
    private static readonly string NomIsTrouved = ReflexionHelper<ModelItemVM>.GetNomMembreSansAjout(i => i.IsTrouved);
    private static readonly string NomIsTrouvedOuEnfantIsTrouved = ReflexionHelper<ModelItemVM>.GetNomMembreSansAjout(i => i.IsTrouvedOuEnfantIsTrouved);

    public bool IsMatchRecherche(string filterText, bool filtreRelationnel = false)
    {
        // An empty or null filter matches every node. Otherwise only a relational search can
        // match, by a case-insensitive substring of Nom: filter "cli" matches Nom "Client", while
        // a plain search returns false.
        if (string.IsNullOrEmpty(filterText))
        {
            return true;
        }
        else
        {
            if (!filtreRelationnel)
            {
                return false;
            }
            else
            {
                bool isElementTrouve = this.Nom.Contains(filterText, System.StringComparison.OrdinalIgnoreCase);

                return isElementTrouve;
            }
        }
    }

    IEnumerable<IElementArborscentRecherchable> IElementArborscentRecherchable.ElementArbreEnfants => this.Liste;

    /// <summary>
    /// Both flags start true, so every node counts as found before any search. The setters notify
    /// only on an actual change.
    /// </summary>
    private bool isTrouved = true;
    public bool IsTrouved
    {
        get => this.isTrouved;
        set
        {
            if (this.isTrouved == value)
                return;
            this.isTrouved = value;
            this.OnPropertyChanged(ModelItemVM.NomIsTrouved);
        }
    }

    private bool isTrouvedOuEnfantIsTrouved = true;
    public bool IsTrouvedOuEnfantIsTrouved
    {
        get => this.isTrouvedOuEnfantIsTrouved;
        set
        {
            if (this.isTrouvedOuEnfantIsTrouved == value)
                return;
            this.isTrouvedOuEnfantIsTrouved = value;
            this.OnPropertyChanged(ModelItemVM.NomIsTrouvedOuEnfantIsTrouved);
        }
    }
}
#endregion
