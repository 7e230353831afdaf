using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

/// <summary>
/// The mail's recipients are picked among the project's users, or taken from the element's owners and readers (a group
/// gives its users); the obsolescence is removed through the undo manager.
/// </summary>
internal sealed partial class ObsolescenceViewModel
{
  private void AjouterDestinataire()
  {
    var choix = new ChoixUtilisateursDC(_projetDataDC.GetSourceProjetClient().PersistanceProjet, Traduction.rs_AjouterUnDesDestinataires,
      Traduction.rs_RechercherUnDesDestinataires, Traduction.rs_ElementsSelectionnes, true, false, false, null,
      SelectedUtilisateursEnvoiObsolecence.Select(u => (UtilisateurBase)((VueModeleBase<Utilisateur>)u).ObjetBinded).ToList(), false,
      EnumModeRechercheUtilisateur.UtilisateursProjet);
    if (!WindowManager.ShowWindow(new FormChoixUtilisateurs(choix), choix, true, true))
      return;
    foreach (var destinataire in choix.Destinataires)
      if (destinataire.GetUtilisateurBaseDeGestionUtilisateurSiExiste(((Projet)_projetDataDC.ObjetBinded).GestionUtilisateurs) is Utilisateur utilisateur)
        AjouterUtilisateur(utilisateur);
  }

  private void AjouterProprietaires() => AjouterAudits(_auditProprietaires);

  private void AjouterLecteurs() => AjouterAudits(_auditLecteurs);

  private void AjouterAudits(IEnumerable<AuditUtilisateur> audits)
  {
    var gestionUtilisateurs = ((Projet)_projetDataDC.ObjetBinded).GestionUtilisateurs;
    foreach (var audit in _projetDataDC.EnumererAuditsUtilisateurs(audits))
      if (gestionUtilisateurs.GetUtilisateurByIdentifiant(audit.Identifiant) is Utilisateur utilisateur)
        AjouterUtilisateur(utilisateur);
  }

  private void AjouterUtilisateur(Utilisateur utilisateur)
  {
    if (!SelectedUtilisateursEnvoiObsolecence.Any(u => GetLoginUtilisateur(u) == utilisateur.Login))
      SelectedUtilisateursEnvoiObsolecence.Add(new UtilisateurVM(utilisateur));
  }

  private bool CanSupprimerObsolescence() => _item.IsObsolete;

  private void SupprimerObsolescence()
  {
    _UndoRedoManager.AjouterEtDo(new AnnulerObsolescenceAction(_getItem, _projetDataDC));
    WindowManager.CloseWindow(this, true, true);
  }
}
