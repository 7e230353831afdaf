using System;
using System.Collections.Generic;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;

internal sealed partial class LanguageSelectionVM
{
	/// <summary>
	/// Lists the project's translation languages (identifier, name) from its persistence and selects
	/// the one that the source holds.
	/// </summary>
	private void InitialiserLangues()
	{
		RetourAvecErreur<Dictionary<String, String>> retour = _SourceProjetClient.GetPersistance().ChargerLanguesInternationalisation();
		if (!retour.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retour);
			return;
		}

		foreach (KeyValuePair<String, String> langue in retour.Retour)
		{
			NommableValeurVM<Tuple<String, String>> langueVM = new NommableValeurVM<Tuple<String, String>>(Tuple.Create(langue.Key, langue.Value), l => l.Item2);
			_Langues.Add(langueVM);
			if (String.Equals(langue.Key, _SourceProjetClient.IdLangue, StringComparison.Ordinal))
				_SelectedLangue = langueVM;
		}
	}
}
