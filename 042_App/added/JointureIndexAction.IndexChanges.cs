using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed partial class JointureIndexAction
{
    /// <summary>
    /// The joined field takes the index and primary key flags chosen in the dialog, each change as a sub-action.
    /// </summary>
    private void AjouterActionsIndexChamp(ChampTableVM champ, bool isIndex, bool isClePrimaire)
    {
        string libelle = string.Format(Traduction.rs_IndexerLesChampsXetY, _JointureVM.Champ1.Nom, _JointureVM.Champ2.Nom);
        if (champ.IsIndex != isIndex)
            AddSousAction(new ChangerPropriete<ChampTableVM, bool>(champ, static (c, valeur) => c.IsIndex = valeur, champ.IsIndex, isIndex, libelle));
        if (champ.IsClePrimaire != isClePrimaire)
            AddSousAction(new ChangerPropriete<ChampTableVM, bool>(champ, static (c, valeur) => c.IsClePrimaire = valeur, champ.IsClePrimaire, isClePrimaire, libelle));
    }

    /// <summary>
    /// The model is saved with the new indexes, and the joins' index rules are checked again.
    /// </summary>
    private void EffectuerOperationsPostDoUnDo()
    {
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;
        _ConstructionModeleVM.TestIndexationJointures();
    }
}
