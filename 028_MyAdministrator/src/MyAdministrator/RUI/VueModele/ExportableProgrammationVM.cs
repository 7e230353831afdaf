/*
 * Wraps a programmation as an export selection entry that starts unchecked and disabled. Each
 * state change notifies the owning extension. SelectionProgrammation checks and enables the entry
 * on request, but refuses to uncheck it while the ETL or diffusion extension still lists it among
 * checked programmations.
 */
using DevExpress.Mvvm;

using MyKernel.BI.BI.Classe;

using MyKernel.BI.Securite.Classe;

using MyTranslation.FW;

using System.Linq;

namespace MyAdministrator.RUI.VueModele;

public sealed class ExportableProgrammationVM : ExportableElementBaseVM<Programmation>
{
    readonly ExportExtensionProgrammationsVM _extension;
    internal ExportableProgrammationVM(Programmation programmation, ExportExtensionProgrammationsVM extension) : base(programmation)
    {
        this._extension = extension;
        this.SetNonChecked();
    }

    public override string ToString() => this.Nom + " " + Traduction.rs_Programmation;
    public override bool IsChecked
    {
        get => this._IsChecked;
        // The setter goes through Checked so that the extension is always notified.
        set => this.Checked(value);
    }
    private void Checked(bool isChecked)
    {
        base.IsChecked = isChecked;
        this._extension.NotifySelectionChanged();
    }
    public void SelectionProgrammation(bool isChecked)
    {
        if (isChecked)
        {
            this.SetChecked();
            return;
        }

        var etlssAreViewedInSelected = this._extension.ExportExtensionDC.ETLExtensionVM.GetProgrammationsChecked().Any(cc => cc == this);
        if (etlssAreViewedInSelected)
            return;

        var existModeleInDiffusions = this._extension.ExportExtensionDC.DiffusionsExtensionVM.GetProgrammationsChecked().Any(cc => cc == this);
        if (existModeleInDiffusions)
            return;

        this.SetNonChecked();
    }
    /// <summary>
    /// Unlike project items, an unchecked entry is disabled and a checked one enabled.
    /// </summary>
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
}
