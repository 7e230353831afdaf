using GalroVik.RUI.Vue;

internal sealed partial class ProduitLicenceDialogVM
{
  /// <summary>
  /// A product key and a licence key are both needed to add an extension.
  /// </summary>
  private bool CanOk() => !string.IsNullOrEmpty(CleProduit) && !string.IsNullOrEmpty(CleLicence);

  /// <summary>
  /// The extension is made from the entered keys, comment and version; the dialog closes once it exists.
  /// </summary>
  private void Ok()
  {
    if (_FuncGetRealName(CleProduit, CleLicence, Commentaire, Version) != null)
    {
      WindowManager.CloseWindow(this, true);
    }
  }

  private void Annuler() => WindowManager.CloseWindow(this, false);
}
