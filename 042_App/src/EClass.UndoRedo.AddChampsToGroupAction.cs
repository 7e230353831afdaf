/*
 * Undoable action that puts destination fields into a destination group and keeps the model's list
 * of transformed fields in step with the grouping.
 */
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class AddChampsToGroupAction : ChampsGroupeUndoRedo<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>
{
    internal AddChampsToGroupAction(IList<ChampBaseDestinationBaseVM> champsBaseDestination, ChampGroupeDestinationVM groupeDestination, ConstructionModeleVM constructionModele, int niveauActuel) : base(champsBaseDestination, groupeDestination, constructionModele, constructionModele, niveauActuel)
    {
        Initialiser();
    }
    protected override void InternalDo()
    {
        base.InternalDo();
        // After the base grouping, each destination field in the whole field tree that needs
        // transforming is added to ChampsTransformed; the Contains check prevents duplicates when
        // the action is redone.
        foreach (ChampDestinationVM champ in ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(GetChamps()).OfType<ChampDestinationVM>().Where(IsChampATransformer))
        {
            if (!ConstructionModele.ChampsTransformed.Contains(champ))
            {
                ConstructionModele.ChampsTransformed.Add(champ);
            }
        }
        ConstructionModele.RafraichirChampsTransformed();
    }
    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        // Undo removes every destination field in the tree from the transformed list, without the
        // IsChampATransformer filter used by Do.
        foreach (ChampDestinationVM champ in ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(GetChamps()).OfType<ChampDestinationVM>())
        {
            if (ConstructionModele.ChampsTransformed.Contains(champ))
            {
                ConstructionModele.ChampsTransformed.Remove(champ);
            }
        }
        ConstructionModele.RafraichirChampsTransformed();
    }
}
