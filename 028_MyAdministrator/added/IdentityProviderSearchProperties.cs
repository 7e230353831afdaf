using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.VueModele;

/// <summary>
/// Base of the dialogs that add a user or a group to the project, made by hand or found in the project's identity
/// provider: the project edited and whether an identity provider can be searched.
/// </summary>
internal abstract class IdentityProviderSearchProperties : ProprieteVueModeleIsValideBaseDC
{
    protected IdentityProviderSearchProperties(ProjetAdministratorDC projetAdministratorDC, bool isIdentityProvider)
    {
        ProjetAdministratorDC = projetAdministratorDC;
        IsIdentityProvider = isIdentityProvider;
    }

    public ProjetAdministratorDC ProjetAdministratorDC { get; }

    public bool IsIdentityProvider { get; }
}
