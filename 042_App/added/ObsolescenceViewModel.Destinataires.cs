using GalroVik.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;

/// <summary>The mail's recipients: the server check counts only when a mail is sent, and a recipient is taken off the list.</summary>
internal sealed partial class ObsolescenceViewModel
{
  private bool IsRegleSmtpActive() => IsEnvoieMail;

  private static string GetLoginUtilisateur(UtilisateurVM utilisateur) => ((VueModeleBase<Utilisateur>)utilisateur).ObjetBinded.Login;

  private void SupprimerDestinataire(UtilisateurVM utilisateur) => SelectedUtilisateursEnvoiObsolecence.Remove(utilisateur);
}
