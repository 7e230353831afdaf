/*
 * Deletes a destination field by fixing the generic field-deletion base to destination field view
 * models, destination group fields and their observable collection. The constructor passes its
 * four arguments to the base unchanged.
 */
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>
/// Action de suppression d'un champ
/// </summary>
internal sealed class SupprimerChampDestinationAction : SupprimerChampBase<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>
{
    #region Constructeurs

    public SupprimerChampDestinationAction(ChampBaseDestinationBaseVM mappageChampVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM> champs,
        IChampOwner champOwner,IModeleEtTableDW modeleOwner) : base(mappageChampVM, champs, champOwner,modeleOwner) { }

    #endregion
}
