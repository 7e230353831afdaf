/*
 * Undoable command that applies a sharing dialog's public-access level and per-user rights to an
 * access view model. The constructor keeps the previous rights collection and level, and each
 * direction then calls MettreAJourAccesPublic.
 */
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class ShareAccessCommand : UndoRedoBase
{
    private readonly IAccesVM _parent;
    private readonly MyKeyedCollection<string, ItemDroitUtilisateurBase> _ancien;
    private readonly MyKeyedCollection<string, ItemDroitUtilisateurBase> _nouveau;
    private readonly EnumDroit _ancienAccesPublic;
    private readonly EnumDroit _nouveauAccesPublic;
    private readonly bool _addEditAction;
    public ShareAccessCommand(PartageItemDC pTo, IAccesVM pFrom)
    {
        _parent = pFrom;
        _ancienAccesPublic = _parent.Droit.AccesPublic;
        // When public access is not enabled, the stored level is default(EnumDroit).
        _nouveauAccesPublic = pTo.IsAccesPublic ? pTo.SelecteurAccesPublic.SelectedItem.Valeur : default;
        // Usefulness is fixed here from GetHasDefaultUsers, not computed from a comparison of old
        // and new rights.
        _addEditAction = pTo.GetHasDefaultUsers();
        // InternalDo assigns a different collection to the property instead of editing this one,
        // so undo can assign this one back.
        _ancien = _parent.Droit.DroitUtilisateursBase;
        _nouveau = new MyKeyedCollection<string, ItemDroitUtilisateurBase>();

        // Each user in the used list contributes one entry built from its bound object, its
        // selected right value and its inheritance flag.
        foreach (UtilisateurDroitVM utilisateurDroitVM in pTo.ListeUtilisateursUtilised)
        {
            _nouveau.Add(new ItemDroitUtilisateurBase(utilisateurDroitVM.ObjetBinded, utilisateurDroitVM.SelectedDroit.Valeur, utilisateurDroitVM.Heritage));
        }
    }

    protected override void InternalDo()
    {
        _parent.Droit.AccesPublic = _nouveauAccesPublic;
        _parent.Droit.DroitUtilisateursBase = _nouveau;
        _parent.MettreAJourAccesPublic();
    }

    protected override void InternalUnDo()
    {
        _parent.Droit.AccesPublic = _ancienAccesPublic;
        _parent.Droit.DroitUtilisateursBase = _ancien;
        _parent.MettreAJourAccesPublic();
    }

    protected override bool InternalIsUtile()
    {
        return _addEditAction;
    }

    public override string GetLibelle()
    {
        // The label inserts the parent's name into the translated sharing-change template.
        return string.Format(MyTranslation.FW.Traduction.rs_ModificationDuPartageDeX, _parent.Nom);
    }
}
