using App.Views;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;

/// <summary>
/// Undo/redo d'une modification des propriétés du drive
/// </summary>
internal sealed class OneDriveUndoAction : UndoRedoBase
{
    #region Fields

    private readonly DriveRenameVM mEditerDriveVM;
    private readonly MyKernel.BI.BI.Classe.Drive mDrive;

    #endregion Fields

    #region Constructeurs

    /// <summary>
    /// Undo entry for editing the drive. Do copies the edited values onto the bound drive, and UnDo
    /// puts back the clone.
    /// </summary>
    internal OneDriveUndoAction(DriveRenameVM vm)
    {
        this.mEditerDriveVM = vm;
        // Capturer l'état AVANT la modification
        this.mDrive = MyKernel.BI.BI.Helper.Cloneur.Cloner(vm.ObjetBinded);
        // The clone shares the token dictionaries, so the snapshot keeps copies of its own.
        this.mDrive.TokensUtilisateurs = new Dictionary<string, TokenBase>(vm.ObjetBinded.TokensUtilisateurs);
        this.mDrive.TokensModele = new Dictionary<string, TokenBase>(vm.ObjetBinded.TokensModele);
    }

    #endregion Constructeurs

    #region Méthodes

    protected override void InternalDo()
    {
        // Appliquer les valeurs actuelles du vue-modèle
        this.mEditerDriveVM.ObjetBinded.Nom = this.mEditerDriveVM.Nom;
        this.mEditerDriveVM.ObjetBinded.CleOneDriveProCrypted = this.mEditerDriveVM.CleOneDriveProCrypted;
        this.mEditerDriveVM.ObjetBinded.ServiceResource = this.mEditerDriveVM.ServiceResource;
        this.mEditerDriveVM.ObjetBinded.Description = this.mEditerDriveVM.Description;
        // Invalider les tokens
        this.mEditerDriveVM.ObjetBinded.TokensUtilisateurs.Clear();
        this.mEditerDriveVM.ObjetBinded.TokensModele.Clear();
    }

    protected override void InternalUnDo()
    {
        // Restaurer l'objet Drive modèle
        this.mEditerDriveVM.ObjetBinded.Nom = this.mDrive.Nom;
        this.mEditerDriveVM.ObjetBinded.CleOneDriveProCrypted = this.mDrive.CleOneDriveProCrypted;
        this.mEditerDriveVM.ObjetBinded.ServiceResource = this.mDrive.ServiceResource;
        this.mEditerDriveVM.ObjetBinded.Description = this.mDrive.Description;
        // UnDo gives the bound drive copies of the snapshot's token dictionaries, so a later Do
        // clears only the copies.
        this.mEditerDriveVM.ObjetBinded.TokensUtilisateurs = new Dictionary<string, TokenBase>(this.mDrive.TokensUtilisateurs);
        this.mEditerDriveVM.ObjetBinded.TokensModele = new Dictionary<string, TokenBase>(this.mDrive.TokensModele);
    }

    /// <summary>
    /// Only the four edited fields are compared; the tokens play no part.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        // Utile s'il y a une différence entre l'état sauvegardé et la saisie actuelle
        return this.mDrive.Nom != this.mEditerDriveVM.Nom ||
               this.mDrive.CleOneDriveProCrypted != this.mEditerDriveVM.CleOneDriveProCrypted ||
               this.mDrive.ServiceResource != this.mEditerDriveVM.ServiceResource ||
               this.mDrive.Description != this.mEditerDriveVM.Description;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    #endregion Methodes
}
