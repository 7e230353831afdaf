using System.ComponentModel;
using System.Linq;
using GalroVik.FW.Classe;
using MyEmail.FW.Classe;
using MyKernel.RUI.Helper;
using MyTranslation.FW;

/// <summary>
/// The SMTP editor's connection half: the state of the server fields, the test e-mail and the online help.
/// </summary>
abstract partial class SmtpServerEditor
{
	/// <summary>
	/// True when the server and port rules hold.
	/// </summary>
	private bool OnConfigurationChanged() => ConfigurationUrlVM.Regles.All(regle => regle.IsRespected);

	private void OnConfigurationChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged(IsAfficherAideEnLigneMember);

	/// <summary>
	/// A test needs valid server fields and the rules of the chosen authentication.
	/// </summary>
	private bool CanTestConnection() => OnConfigurationChanged() && Regles.All(regle => regle.IsRespected);

	private void CanTestConnection(object? sender, PropertyChangedEventArgs e) => _testerConnexionCommand?.RaiseCanExecuteChanged();

	/// <summary>
	/// Reads the authentication type from the parameters being edited; parameters of no listed type count as none.
	/// </summary>
	private void CheckConfiguration()
	{
		_serveurSmtpTypeAuthentification = _dicoServeurSmtp.FirstOrDefault(p => p.Value.GetType() == AuthentificationParametres.GetType()).Key;
	}

	/// <summary>
	/// Sends a test e-mail from the sender to itself through the settings being edited.
	/// </summary>
	private void TestConnection()
	{
		var retour = new MailService().Envoyer(this, NomExpediteur, EmailExpediteur, EmailExpediteur, EmailExpediteur, Traduction.rs_EnvoiEmailTest, Traduction.rs_CorpsEmailDeTest, false);
		Prompt.ShowRetourAvecErreurEtWarning(retour);
	}

	private void ShowOnlineHelp() => ManExHelper.AfficherAideSmtp();
}
