/*
 * Stores the obsolescence-popup preference from the settings view model in the project manager and
 * saves the preferences. UnDo does nothing, so an undone action leaves the saved value in place.
 */
using MyKernel.BI.MyManager.Classe;

#nullable disable
internal sealed class PreferenceUndoAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly ObsolescenceSettingsVM obsolescenceSettings;
    private readonly MyKernel.BI.MyManager.Classe.ManagerProjetClient managerProjet;

    public PreferenceUndoAction(ObsolescenceSettingsVM paramObsolescenceSettingsVM, ManagerProjetClient paramManagerProjetClient)
    {
      this.obsolescenceSettings = paramObsolescenceSettingsVM;
      this.managerProjet = paramManagerProjetClient;
    }

    protected override void InternalDo()
    {
      // The value is read when Do runs, not at construction, so each redo saves what the view
      // model holds at that moment.
      this.managerProjet.Preference.IsAfficherPopupObsolescence = this.obsolescenceSettings.IsAfficherPopupObsolescence;
      this.managerProjet.EnregistrerPreference();
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Empty;
}
