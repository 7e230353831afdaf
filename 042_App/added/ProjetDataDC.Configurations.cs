using MyData.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's drive accounts and OAuth tokens, saved apart from its items, and the models looked up by identifier.
/// </summary>
public sealed partial class ProjetDataDC
{
    private bool isOneDriveModifie;
    private bool isOAuthModifie;

    internal MyObservableItemProjetCollection ListModele => Liste;

    internal ItemModeleDataVM GetModeleById(string identifiant) => GetItemModeleDataVM(identifiant);

    internal ItemModeleDataVM GetItemVM(string identifiant) => GetItemModeleDataVM(identifiant);

    /// <summary>The drive accounts changed since the last save.</summary>
    internal bool IsConfigOneDrive() => isOneDriveModifie;

    internal void SetIsOneDriveModifie(bool value) => isOneDriveModifie = value;

    /// <summary>The OAuth tokens changed since the last save.</summary>
    internal bool IsConfigOAuth() => isOAuthModifie;

    internal void SetIsOAuthModifie(bool value) => isOAuthModifie = value;

    /// <summary>A drive account's token changed: the drives are saved with the project.</summary>
    internal void RefreshDrivers(bool isModifie)
    {
        SetIsOneDriveModifie(isModifie);
        SetIsModified(true);
    }

    /// <summary>An OAuth token changed: the tokens are saved with the project.</summary>
    internal void NotifierPropriete(bool isOAuthModifie)
    {
        SetIsOAuthModifie(isOAuthModifie);
        SetIsModified(true);
    }
}
