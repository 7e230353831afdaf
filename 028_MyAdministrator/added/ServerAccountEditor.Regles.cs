using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;

sealed partial class ServerAccountEditor
{
	/// <summary>The server's name is required whenever its account is edited here.</summary>
	private bool IsEditionMode => true;

	private RegleBase GetServeurRule() => _regleServeurNotEmpty;

	/// <summary>Null when no other servers were handed in to compare the name with.</summary>
	private RegleBase GetNomUniqueRule() => _regleServeurNomUnique;

	/// <summary>
	/// The rules are checked again before the account is saved; a broken one is shown and nothing is saved.
	/// </summary>
	private bool ValidateBeforeSave()
	{
		RetourAvecErreur retour = IsValide();
		if (!retour.IsOperationReussie)
		{
			Prompt.ShowInformation(retour.MessageErreur);
		}
		return retour.IsOperationReussie;
	}
}
