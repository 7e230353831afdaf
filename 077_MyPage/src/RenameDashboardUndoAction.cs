/*
 * Renames a dashboard or dashboard group as an undoable action. The old name comes from the view
 * model at construction, and the new name is trimmed. Do and UnDo run the same steps with the
 * names swapped: an optional rename through the persistence centre, then setting the view model's
 * name, a notification and an optional project save.
 */
using MyKernel.BI.BI.Interface;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using VelmeRex.BI.Classe;
using MyException.FW.Interface;

#nullable disable
internal sealed partial class RenameDashboardUndoAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly IDashboardBaseVM<DashboardBase> dashboard;
    private readonly string nouveauNom;
    private readonly string ancienNom;
    private readonly ProjetPageDC projet;
    private readonly bool isPersister;
    private readonly bool isEnregistrer;

    /// <summary>
    /// paramBoolean1 turns on the rename through the persistence centre and paramBoolean2 the
    /// project save; a name entered as " Ventes " is stored as "Ventes".
    /// </summary>
    public RenameDashboardUndoAction(
      IDashboardBaseVM<DashboardBase> paramIDashboardBaseVM,
      string paramString,
      ProjetPageDC paramProjetPageDC,
      bool paramBoolean1,
      bool paramBoolean2)
    {
      this.dashboard = paramIDashboardBaseVM;
      this.ancienNom = paramIDashboardBaseVM.Nom;
      this.nouveauNom = paramString.Trim();
      this.projet = paramProjetPageDC;
      this.isPersister = paramBoolean1;
      this.isEnregistrer = paramBoolean2;
    }

    protected override void InternalDo()
    {
      if (this.isPersister)
      {
        VelmeRex.BI.Persistance.Classe.PersistanceMySystemCenterClient systemCenterClient = this.projet.GetPersistanceCenter();
        // Without a persistence centre the method returns before touching the name and without
        // setting IsAborted.
        if (systemCenterClient == null)
          return;
        // The group flag comes from the dashboard's runtime type, and the identifier is sent along
        // with both names.
        IRetourAvecErreur retourAvecErreur = systemCenterClient.RenommerDashboard(this.dashboard.ObjetBinded.GetPathDossierParent(), this.ancienNom, this.nouveauNom, this.dashboard is MyPage.RUI.VueModele.MyDashboardVM.DashboardGroupeVM, this.dashboard.Identifiant);
        // A failed rename is shown to the user and aborts the action, leaving the view model's
        // name as it was.
        if (!retourAvecErreur.IsOperationReussie)
        {
          GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
          this.IsAborted = true;
          return;
        }
      }
      this.dashboard.Nom = this.nouveauNom;
      this.NotifierChangementNom();
      if (!this.isEnregistrer)
        return;
      // NomEnCoursRenommage is cleared only on this saving path, right after the save call.
      this.projet.EnregistrerProjetAsync();
      this.dashboard.NomEnCoursRenommage = string.Empty;
    }

    protected override void InternalUnDo()
    {
      if (this.isPersister)
      {
        VelmeRex.BI.Persistance.Classe.PersistanceMySystemCenterClient systemCenterClient = this.projet.GetPersistanceCenter();
        if (systemCenterClient == null)
          return;
        IRetourAvecErreur retourAvecErreur = systemCenterClient.RenommerDashboard(this.dashboard.ObjetBinded.GetPathDossierParent(), this.nouveauNom, this.ancienNom, this.dashboard is MyPage.RUI.VueModele.MyDashboardVM.DashboardGroupeVM, this.dashboard.Identifiant);
        if (!retourAvecErreur.IsOperationReussie)
        {
          GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
          this.IsAborted = true;
          return;
        }
      }
      this.dashboard.Nom = this.ancienNom;
      this.NotifierChangementNom();
      if (!this.isEnregistrer)
        return;
      this.projet.EnregistrerProjetAsync();
      this.dashboard.NomEnCoursRenommage = string.Empty;
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle()
    {
      // Renaming "A" to "B" puts A in the label's first slot and B in its second.
      return string.Format(MyTranslation.FW.Traduction.rs_RenommmerXEnY, (object) this.ancienNom, (object) this.nouveauNom);
    }
}
