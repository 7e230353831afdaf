using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.RUI.Helper;
using MyTranslation.FW;

/// <summary>
/// The commands of the FTP server list: add, rename, delete and test a server.
/// </summary>
internal sealed partial class FtpServersVM
{
	internal SourceProjetClient Source => _Source;

	internal ListCollectionView GetServeursFTP() => _ServeursView;

	private FtpServerViewModel CreerServeurVM(ServeurFTP serveur) => new FtpServerViewModel(this, serveur, false, _Selecteur);

	/// <summary>
	/// A new server is added under the default name, selected and opened for renaming.
	/// </summary>
	private void Ajouter()
	{
		FtpServerViewModel serveur = new FtpServerViewModel(this, new ServeurFTP(Traduction.rs_ServeurFTP), true, _Selecteur);
		Serveurs.Add(serveur);
		Selecteur.SelectedItem = serveur;
		RenommerSelectedServeur();
	}

	private bool CanRenommerSelectedServeur() => Selecteur.SelectedItem != null;

	private void RenommerSelectedServeur()
	{
		Selecteur.SelectedItem.NomEnCoursRenommage = Selecteur.SelectedItem.Nom;
		Selecteur.SelectedItem.IsInEdition = true;
	}

	private bool CanSupprimerSelectedServeur() => Selecteur.SelectedItem != null;

	private void SupprimerSelectedServeur() => Serveurs.Remove(Selecteur.SelectedItem);

	private bool CanTesterConnexion() => Selecteur.SelectedItem != null;

	/// <summary>
	/// Tests the selected server as edited through the server's expedition service, with a callback that ignores
	/// the expedition events; a certificate that the user accepts is accepted from then on and the test runs again.
	/// </summary>
	private void TesterConnexion()
	{
		FtpServerViewModel selected = Selecteur.SelectedItem;
		try
		{
			WindowHelper.SetCursorWait();
			Jeton jeton = new Jeton(_Source.Nom, _Source.UtilisateurLogged?.Login, EnumProduit.Administrator);
			using ServiceExpeditionClient client = new ServiceExpeditionClient(new ServiceExpeditionCallBackBouchon(), _Source.Configuration, jeton, false);
			RetourWelcomeFTP r = client.TesterConnexion(FtpServersChangeUndo.CreerServeur(selected));
			switch (r.Result)
			{
				case EnumConnexionFTP.Reussie:
					Prompt.ShowMessage(r.Message, EnumCustomDialogIcons.Information, EnumBoutonsDialog.Ok, null, r.Detail);
					break;
				case EnumConnexionFTP.ProblemeCertificat:
					if (CertificatFTPHelper.ShowCertificat(r.Certificat) == EnumDialogResult.Ok)
					{
						selected.ValidationCertificat = EnumValidationCertificat.Accepted;
						TesterConnexion();
					}
					break;
				default:
					Prompt.ShowMessage(r.Message, EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.Ok, null, r.Detail);
					break;
			}
		}
		finally
		{
			WindowHelper.SetCursorNull();
		}
	}
}
