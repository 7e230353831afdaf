/*
 * Undoable action that substitutes one field for another in an element that can replace obsolete
 * fields. Undo runs the same substitution with the two fields swapped.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class ObsoleteChampReplaceAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.Interface.IElementObsoleteRemplacable elementObsoleteRemplacable;

    private readonly MyKernel.BI.BI.Classe.Champ ancienChamp;

    private readonly MyKernel.BI.BI.Classe.Champ nouveauChamp;

    internal ObsoleteChampReplaceAction(MyKernel.RUI.VueModele.Interface.IElementObsoleteRemplacable _elementObsoleteRemplacable, MyKernel.BI.BI.Classe.Champ _ancienremplace, MyKernel.BI.BI.Classe.Champ _nouveauremplace)
    {
        this.elementObsoleteRemplacable = _elementObsoleteRemplacable;
        this.ancienChamp = _ancienremplace;
        this.nouveauChamp = _nouveauremplace;

        // Every rule returned by ReglesPourObsolescences is registered on the action through
        // AjouterRegle when the action is built.
        this.elementObsoleteRemplacable.ReglesPourObsolescences().ForEach(this.AjouterRegle);
    }

    protected override void InternalDo()
    {
        this.elementObsoleteRemplacable.SetChampSubstitution(this.ancienChamp, this.nouveauChamp);
    }

    protected override void InternalUnDo()
    {
        // Undo replaces the new field with the old one by swapping the arguments.
        this.elementObsoleteRemplacable.SetChampSubstitution(this.nouveauChamp, this.ancienChamp);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // Both fields are cast to ChampBase to read Nom for the two placeholders of the translated
        // label.
        return string.Format(MyTranslation.FW.Traduction.rs_RemplacementDuChamp0Vers1, ((MyKernel.BI.BI.Classe.ChampBase)this.ancienChamp).Nom, ((MyKernel.BI.BI.Classe.ChampBase)this.nouveauChamp).Nom);
    }
}
