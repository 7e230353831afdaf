/*
 * Wraps a project item (folder, model or connection) as a checkable node in an export tree, and
 * builds child nodes recursively for folders. A rights rule is verified at construction and
 * decides whether the node can be checked at all. ApplyCheckState asks the dashboard, diffusion
 * and user-group extensions whether they use the node, and uses the answer to lock a checked node
 * or to refuse to uncheck it. PropagateSelection then pushes the state to impacted ETL and group
 * nodes and to dependent project items. Each change notifies the model extension and, outside
 * loading, queues a model-rule check.
 */
using System.Linq;

using GalroVik.RUI.Helper;

using MyKernel.BI.BI.Classe;

using MyKernel.RUI.VueModele;

using MyTranslation.FW;

using MyKernel.RUI.VueModele.MyEnum;

using MyKernel.BI.Securite.Classe;

using DevExpress.Mvvm;

namespace MyAdministrator.RUI.VueModele;

public sealed class ExportableItemProjetVM : ExportableArbreBaseVM<ItemProjetBase>
{
    #region Constructeur

    readonly ExportExtensionDC _export;
    readonly GestionUtilisateurs _gestionGroupe;
    readonly SourceProjetClient _sourceFoldersModelesClient;
    readonly ExportExtensionModelesVM _export2;
    readonly RegleBase _regleDroit;

    internal ExportableItemProjetVM(ExportExtensionDC export, ExportExtensionModelesVM export2, ItemProjetBase itemProjet, ExportableItemProjetVM? parent, GestionUtilisateurs gestionGroupe, SourceProjetClient sourceFoldersModelesClient) : base(itemProjet, parent)
    {
        this._export = export;
        this._gestionGroupe = gestionGroupe;
        this._sourceFoldersModelesClient = sourceFoldersModelesClient;

        // Children are built before the rule is verified below, so CalculRegleDroits can read each
        // child's IsCheckable; the cast throws if Liste is not an ObservableCollectionAddRange.
        if (itemProjet is Dossier dossier)
            ((ObservableCollectionAddRange<ExportableArbreBaseVM<ItemProjetBase>>)this.Liste).AddRange(dossier.Liste.Select(cc => new ExportableItemProjetVM(export, export2, cc, this, gestionGroupe, sourceFoldersModelesClient)));
        this._export2 = export2;
        // The rule wraps CalculRegleDroits with an error icon, and IsCheckable reads whether it is
        // respected.
        this._regleDroit = new RegleLambda(() => this.CalculRegleDroits(), EnumRegleIcone.Erreur);
        this.RegleDroit.Verifier();
    }

    #endregion Constructeur

    public override bool? IsChecked => base._IsChecked;
    public RegleBase RegleDroit => this._regleDroit;
    /// <summary>
    /// Does nothing for uncheckable nodes. Checking selects the node and disables it when the call
    /// comes through a dependency (physicalIsFaire) or when a dashboard, diffusion or user group
    /// uses it, so it cannot be unchecked by hand. Unchecking is ignored while any of those
    /// extensions, or the model extension's selection, still references the node. Propagation runs
    /// in both cases.
    /// </summary>
    internal void ApplyCheckState(bool isChecked, bool physicalIsFaire)
    {
        if (!this.IsCheckable)
            return;

        var dashbordIsUtilised = this._export.DashboardsExtensionVM.GetExportableItemProjet().Any(cc => cc == this);
        var diffusionIsUtilised = this._export.DiffusionsExtensionVM.GetExportableItemProjet().Any(cc => cc == this);
        var groupeIsUtilised = this._export.UtilisateurGroupeExtensionVM.GetModelesUtilised().Any(cc => cc == this);
        if (isChecked)
        {
            this.DefinirSelection(true);
            if (physicalIsFaire || dashbordIsUtilised || diffusionIsUtilised || groupeIsUtilised)
                this.IsEnabled = false;
        }
        else
        {
            var modeleSelectionnes = this._export2.GetModelProjectItems();
            var modeleIsViewedInSelected = modeleSelectionnes.Any(cc => cc == this);
            if (!dashbordIsUtilised && !diffusionIsUtilised && !groupeIsUtilised && !modeleIsViewedInSelected)
                this.SetNonChecked();
        }

        this.PropagateSelection();
    }
    /// <summary>
    /// Nothing is propagated while the state is indeterminate (null). Dependents get the state
    /// through ApplyCheckState with physicalIsFaire true, so checked dependents end up disabled.
    /// </summary>
    internal void PropagateSelection()
    {
        if (this.IsChecked is null)
            return;

        foreach (var item in this.Interaction.ItemsImpacteds)
        {
            if (item is ExportableETLVM etlVm)
                etlVm.SelectionETL(this.IsChecked.Value);

            if (item is ExportableUtilisateurGroupeVM groupeVm)
                groupeVm.SelectionGroupe(this.IsChecked.Value);
        }

        foreach (var item in this.Interaction.ItemsDependents)
        {
            if (item is ExportableItemProjetVM itemProjetVm)
                itemProjetVm.ApplyCheckState(this.IsChecked.Value, true);
        }
    }
    /// <summary>
    /// Unless a load is running, the model-rule check is queued on the dispatcher at Send priority
    /// rather than run inline.
    /// </summary>
    private void DefinirSelection(bool isChecked)
    {
        base.IsChecked = isChecked;
        this._export2.NotifySelectionChanged();
        if (!this._export.IsChargementEnCours)
            MyAppDispatcherHelper.BeginInvoquer(CheckValiditeExportModele, System.Windows.Threading.DispatcherPriority.Send);
    }
    /// <summary>
    /// Re-enables the node, undoing the lock that checking may have applied.
    /// </summary>
    private void SetNonChecked()
    {
        this.DefinirSelection(false);
        this.IsEnabled = true;
    }

    public bool IsVerrouilled => this.ObjetBinded.IsVerrouilled;
    /// <summary>
    /// As&lt;Modele&gt;() is only reached when IsModele is true, because &amp;&amp; short-circuits;
    /// IsConnexionDW works the same way.
    /// </summary>
    public bool IsLicenceCommerciale => this.IsModele && this.ObjetBinded.As<Modele>().InfoExtension.IsLicenceCommerciale;
    public bool IsConnexionDW => this.IsConnexion && this.ObjetBinded.As<ConnexionBase>().IsDatawarehouse;
    public bool IsConnexion => this.ObjetBinded.ItemProjetType == MyKernel.BI.BI.MyEnum.EnumItemProjetType.Connexion;
    public bool IsDossier => this.ObjetBinded.ItemProjetType == MyKernel.BI.BI.MyEnum.EnumItemProjetType.Dossier;
    public override string ToString() => this.Nom + " " + Traduction.rs_Modele;
    public bool IsModele => this.ObjetBinded.ItemProjetType == MyKernel.BI.BI.MyEnum.EnumItemProjetType.Modele;
    public MyKernel.BI.BI.MyEnum.EnumTypeModele TypeModele
    {
        get
        {
            if (!this.IsModele)
                return MyKernel.BI.BI.MyEnum.EnumTypeModele.None;

            return this.ObjetBinded.As<Modele>().GetTypeModele();
        }
    }
    public MyKernel.BI.BI.MyEnum.EnumChargementETL ChargementETLModele
    {
        get
        {
            if (!this.IsModele)
                return MyKernel.BI.BI.MyEnum.EnumChargementETL.None;

            return this.ObjetBinded.As<Modele>().ChargementETL;
        }
    }
    public bool IsCheckable => this.RegleDroit.IsRespected;
    private MyException.FW.Interface.IRetourAvecErreur CalculRegleDroits()
    {
        var result = true;
        var message = string.Empty;
        // Fails a data-warehouse model when any model it uses gives the current user the Aucun
        // right.
        if (this.ObjetBinded is Modele modele && modele.IsModeleDW && modele.ModelesUtilised.Any(ValiderGestionDroitDWModele))
        {
            result = false;
            message = Traduction.rs_ModeleUtilisedAucunDroit;
        }

        // Fails a node with children when none of its project-item children is checkable; an empty
        // folder passes. This check runs second, so its message replaces the first one when both
        // fail.
        if (this.Liste.Any() && this.Liste.OfType<ExportableItemProjetVM>().All(cc => !cc.IsCheckable))
        {
            result = false;
            message = Traduction.rs_AucunModeleSousJacentExportable;
        }

        return new MyException.FW.Classe.RetourAvecErreur(result, message);
    }
    void CheckValiditeExportModele() => this._export2.VerifyModelRule();
    /// <summary>
    /// The right is resolved against the project source and the user management given to the
    /// constructor.
    /// </summary>
    private bool ValiderGestionDroitDWModele(Modele modele) => modele.Droit.GetItemProjetDroitUtilisateur(this._sourceFoldersModelesClient, this._gestionGroupe) is MyKernel.BI.BI.MyEnum.EnumDroit.Aucun;
}
