/*
 * Wraps a user group as an export selection entry that starts unchecked and disabled. Checking a
 * group also pushes the state to the project items it impacts. SelectionGroupe refuses to uncheck
 * the group while the dashboard, diffusion, ETL or model extension still references it.
 */
using System.Linq;

using DevExpress.Mvvm;

using MyKernel.BI.Securite.Classe;

using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele;

public sealed class ExportableUtilisateurGroupeVM : ExportableElementBaseVM<UtilisateurGroupe>
{
    #region Constructeur

    readonly ExportExtensionUtilisateurGroupeVM _extension;

    internal ExportableUtilisateurGroupeVM(UtilisateurGroupe groupe, ExportExtensionUtilisateurGroupeVM extension) : base(groupe)
    {
        this._extension = extension;
        this.SetNonChecked();
    }

    #endregion Constructeur

    public override string ToString() => this.Nom + " " + Traduction.rs_Groupe;
    public override bool IsChecked
    {
        get => this._IsChecked;
        set => this.Checked(value);
    }
    private void Checked(bool isChecked)
    {
        base.IsChecked = isChecked;
        // Only checking propagates to project items, so unchecking a group leaves its models as
        // they are.
        if (isChecked)
            this.SelectionModele();

        this._extension.NotifySelectionChanged();
    }
    public void SelectionGroupe(bool isChecked)
    {
        if (isChecked)
        {
            this.SetChecked();
            return;
        }

        var existModeleInDashboard = this._extension.ExportExtensionDC.DashboardsExtensionVM.GetUtilisateurGroupesChecked().Any(cc => cc == this);
        if (existModeleInDashboard)
            return;

        var existModeleInDiffusions = this._extension.ExportExtensionDC.DiffusionsExtensionVM.GetUtilisateurGroupesChecked().Any(cc => cc == this);
        if (existModeleInDiffusions)
            return;

        var existModeleInETL = this._extension.ExportExtensionDC.ETLExtensionVM.GetUtilisateurGroupesChecked().Any(cc => cc == this);
        if (existModeleInETL)
            return;

        var existModeleInModeles = this._extension.ExportExtensionDC.ModelesExtensionVM.GetModelUserGroups().Any(cc => cc == this);
        if (existModeleInModeles)
            return;

        this.SetNonChecked();
    }
    private void SetNonChecked()
    {
        this.Checked(false);
        this.IsEnabled = false;
    }
    private void SetChecked()
    {
        this.Checked(true);
        this.IsEnabled = true;
    }
    /// <summary>
    /// Only called after checking, so IsChecked is true here. Each impacted project item that is
    /// indeterminate or not yet checked goes through ApplyCheckState with physicalIsFaire false, so
    /// it is locked only if another extension uses it. Skipping items already checked helps stop
    /// the call from bouncing back when that item propagates to this group again.
    /// </summary>
    private void SelectionModele()
    {
        foreach (GalroVik.RUI.VueModele.IImpactEtDependance item in this.Interaction.ItemsImpacteds)
        {
            if (item is ExportableItemProjetVM itemProjetVm)
            {
                if (itemProjetVm.IsChecked is not null && itemProjetVm.IsChecked.Value == this.IsChecked)
                    continue;

                itemProjetVm.ApplyCheckState(this.IsChecked, false);
            }
        }
    }
}
