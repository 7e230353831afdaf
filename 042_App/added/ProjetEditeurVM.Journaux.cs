using System.Collections.Generic;
using System.Linq;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The project editor's tabs: the launch history loaded once when the logs tab is first shown, the logs emptied on the server,
/// the user attributes added and removed, the translations window.
/// </summary>
internal sealed partial class ProjetEditeurVM
{
	private void OnSelectedOngletChanged(LogCategory onglet)
	{
		if (onglet != LogCategory.Journaux || _EstInitialise)
			return;
		_EstInitialise = true;
		CtorAsync();
	}

	private void ViderJournalBord() => ViderJournal(false);

	private void ViderJournalErreur() => ViderJournal(true);

	private void ViderJournal(bool isErreur)
	{
		RetourAvecErreur retour = _PersistanceClient.ViderJournal(EnumTypeLog.ETL, isErreur, IsCSVBOM);
		if (!retour.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retour, string.Empty);
			return;
		}
		CtorAsync();
	}

	private void AjouterAttribut() => Attributs.Add(new AttributVM(string.Empty) { IsEnEdition = true });

	private void SupprimerAttribut(AttributVM attribut) => Attributs.Remove(attribut);

	private bool PeutSupprimerAttribut(AttributVM attribut) => attribut != null && attribut.IsEditable;

	private void OuvrirDictionnaireTraductions() => WindowManager.ShowWindow(new TraductionWindow(DictionnaireLanguesDC), DictionnaireLanguesDC, true, true);

	private bool PeutOuvrirDictionnaireTraductions() => DictionnaireLanguesDC.TraductionLangues.Any();
}
