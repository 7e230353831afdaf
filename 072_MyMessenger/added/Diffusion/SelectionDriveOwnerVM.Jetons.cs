using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The sender's OneDrive token: asked through an undoable authentication and kept under the
/// sender's identifier.
/// </summary>
internal sealed partial class SelectionDriveOwnerVM
{
  private string GetIdUtilisateur() => _GetId();

  private OneDriveTokenAction CreerAuthentificationUndo(NommableValeurVM<Drive> drive) =>
    new OneDriveTokenAction(drive.Valeur, GetIdUtilisateur(), SetToken, _Projet, _Persistance, SelectedAPI?.Valeur, this, _ConfigurationServeur);

  internal void SetToken(TokenBase? token)
  {
    Token = token;
    SetToken();
  }

  /// <summary>
  /// The token that an undoing gives back.
  /// </summary>
  internal void UpdateToken(TokenBase? token)
  {
    OldToken = token;
    UpdateHasToken();
  }
}
