/*
 * Undoable deletion of a local field view model. It only hands the field, its local collection,
 * the field manager (cast to IChampOwner) and the model to the shared deletion base.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class DeleteLocalChampUndo : SupprimerChampBase<ChampBaseLocalBaseVM, ChampGroupeLocalVM, MyObservableChampLocalCollection>
{
	/// <summary>
	/// Permet l'initialisation de l'opération
	/// </summary>
	internal DeleteLocalChampUndo(ChampBaseLocalBaseVM champVM, MyObservableChampLocalCollection collection, IGestionnaireChamp iGestionnaireChamp, IModeleEtTableDW modele)
		: base(champVM, collection, (IChampOwner)iGestionnaireChamp, modele)
	{
	}
}
