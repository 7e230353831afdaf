using System.Collections.Generic;
using System.Linq;
using App.Views;
using GalroVik.FW.Classe;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyTranslation.FW;

/// <summary>
/// Puts the FTP servers edited in FtpServersVM into the open project's messenger and saves them; undo puts the
/// former list back and saves it.
/// </summary>
internal sealed class FtpServersChangeUndo : UndoRedoBase
{
	private readonly ProjetAdministratorDC _ProjetAdministratorDC;
	private readonly FtpServersVM _Serveurs;
	private readonly List<ServeurFTP> _Anciens;
	private readonly List<ServeurFTP> _Nouveaux;

	internal FtpServersChangeUndo(ProjetAdministratorDC projetAdministratorDC, FtpServersVM serveurs)
	{
		_ProjetAdministratorDC = projetAdministratorDC;
		_Serveurs = serveurs;
		_Anciens = projetAdministratorDC.ObjetBinded.ProjetMessenger.ServeursFTP.ToList();
		_Nouveaux = serveurs.Serveurs.Select(CreerServeur).ToList();
	}

	/// <summary>
	/// A server as edited: a loaded one keeps its identifier, a new one gets its own.
	/// </summary>
	internal static ServeurFTP CreerServeur(FtpServerViewModel vm)
	{
		ServeurFTP serveur = new ServeurFTP(vm.Nom);
		if (!vm.GetCreationFlag())
			serveur.Copy(vm.ObjetBinded, CopyArgs.Defaut);
		serveur.Nom = vm.Nom;
		serveur.Hote = vm.Hote;
		serveur.Port = vm.Port;
		serveur.Login = vm.Login;
		serveur.MotDePasseCrypyed = vm.MotDePasseCrypyed;
		serveur.Description = vm.Description;
		serveur.ModeTransfert = vm.ModeTransfert.Valeur;
		serveur.Protocole = vm.Protocole.Valeur;
		serveur.TypeAuthentification = vm.TypeAuthentification.Valeur;
		serveur.FichierCle = vm.FichierCle;
		serveur.ValidationCertificat = vm.ValidationCertificat;
		return serveur;
	}

	protected override void InternalDo() => Appliquer(_Nouveaux);

	protected override void InternalUnDo() => Appliquer(_Anciens);

	private void Appliquer(List<ServeurFTP> serveurs)
	{
		ProjetMessenger projetMessenger = _ProjetAdministratorDC.ObjetBinded.ProjetMessenger;
		projetMessenger.ServeursFTP.Clear();
		projetMessenger.ServeursFTP.AddRange(serveurs);
		if (_Serveurs.Source.PersistanceProjet.GetPersistance() is IPersistanceMySystemClientLectureMessenger persistance)
		{
			var retour = persistance.EnregistrerServeursFTP(projetMessenger);
			if (!retour.IsOperationReussie)
				Prompt.ShowRetourAvecErreur(retour, string.Empty);
		}
	}

	protected override bool InternalIsUtile() => _Anciens.Count != _Nouveaux.Count || _Anciens.Where((s, i) => !s.Equals(_Nouveaux[i])).Any();

	public override string GetLibelle() => Traduction.rs_ModificationServeursFTP;
}
