using System.Windows;
using GalroVik.RUI.Vue;

/// <summary>
/// The key dialog's buttons: the key is checked by the caller's validation (the server), never here.
/// </summary>
internal sealed partial class CleDialogueVM
{
    private void OnCopier() => Clipboard.SetText(CleEnregistrement);

    /// <summary>The dialog closes only once the caller has accepted the key.</summary>
    private void OnActiver()
    {
        if (_onValiderCle(this, IsAfficherAide))
        {
            WindowManager.CloseWindow(this, true, true);
        }
    }

    private void OnAnnuler() => WindowManager.CloseWindow(this, false, true);
}
