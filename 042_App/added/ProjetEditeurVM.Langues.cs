using MyData.RUI.VueModele;

/// <summary>
/// The project's languages, edited in the translations editor that the options share: a language added under the name the
/// user types, a selected language removed.
/// </summary>
internal sealed partial class ProjetEditeurVM
{
	private void AjouterLangue() => DictionnaireLanguesDC.GererLanguesCommand.Execute(null);

	private void SupprimerLangue(TraductionLangueVM langue) => DictionnaireLanguesDC.TraductionLangues.Remove(langue);

	private bool PeutSupprimerLangue(TraductionLangueVM langue) => langue != null;
}
