/*
 * Makes one property change on a UtilisateurVM undoable. The ChangerPropriete base gets the
 * target, the setter action, both values, an id and a merge flag. After the base step, in either
 * direction, this class raises the change for the field and refreshes the user view-model's
 * derived properties.
 */
using System;
using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class PropertyChangeUndo<T> : ChangerPropriete<UtilisateurVM, T>
{
    #region Fields

    private readonly ProprietesUtilisateurVM mProprietesUtilisateurVM;
    private readonly UtilisateurChamp mChamp;
    private readonly UtilisateurVM mUtilisateurVM;

    #endregion Fields

    #region Constructeur

    internal PropertyChangeUndo(ProprietesUtilisateurVM prop, UtilisateurChamp champ, UtilisateurVM lUtilisateurVM, Action<UtilisateurVM, T> action, T vOld, T vNew, string id, bool canBeMerged = false)
        : base(lUtilisateurVM, action, vOld, vNew, id, canBeMerged)
    {
        this.mProprietesUtilisateurVM = prop;
        this.mChamp = champ;
        this.mUtilisateurVM = lUtilisateurVM;
    }

    #endregion Constructeur

    protected override void InternalDo()
    {
        base.InternalDo();

        // This runs after the base step, so the field notification and the refresh reflect the
        // state that step leaves.
        this.mProprietesUtilisateurVM.RaisePropertyChangedFor(this.mChamp);
        // Mettre à jour les propriétés utiles (UI)
        this.mUtilisateurVM.MettreAJourProprietesUtiles();
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        this.mProprietesUtilisateurVM.RaisePropertyChangedFor(this.mChamp);
        // Mettre à jour les propriétés utiles (UI)
        this.mUtilisateurVM.MettreAJourProprietesUtiles();
    }
}
