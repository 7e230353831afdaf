/*
 * Records the renaming of a calculated field as an undoable action. The constructor takes the old
 * name from the property view model and the new name from the field. Do and undo write one name or
 * the other back through INomModifiable.
 */
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;


namespace MyKernel.RUI.UndoRedo;

internal sealed class ChampModificationUndoRedo : UndoRedoBase
{
    private readonly IProprieteChampCalculedVM<Champ> _proprieteChamp;
    private readonly bool _deselectionnerAuAnnuler;
    private readonly string _ancienNom;
    private readonly string _nouveauNom;

    public ChampModificationUndoRedo(ChampCalculedBaseDC champCalcule, IProprieteChampCalculedVM<Champ> proprieteChamp, bool deselectionnerAuAnnuler)
    {
        _proprieteChamp = proprieteChamp;
        _deselectionnerAuAnnuler = deselectionnerAuAnnuler;
        AddSousAction(champCalcule.InterpreteurFormuleChampDC.CreerUndoRedoPourModification());
        // Read before any Do runs, so it holds the name the view model shows when the action is
        // built.
        _ancienNom = (_proprieteChamp as INomModifiable).Nom;
        _nouveauNom = champCalcule.Nom;
        AjouterRegle(champCalcule.GetNomValidationRule());
    }

    protected override void InternalDo()
    {
        (_proprieteChamp as INomModifiable).Nom = _nouveauNom;
    }

    protected override void InternalUnDo()
    {
        (_proprieteChamp as INomModifiable).Nom = _ancienNom;
        // With deselectionnerAuAnnuler true, undo leaves the field unselected; with false, undo
        // selects it.
        _proprieteChamp.IsSelected = !_deselectionnerAuAnnuler;
    }

    protected override bool InternalIsUtile() => true;
    
    public override string GetLibelle() => string.Format(MyTranslation.FW.Traduction.rs_ModifierChampX, (_proprieteChamp as INomModifiable).Nom);
}
