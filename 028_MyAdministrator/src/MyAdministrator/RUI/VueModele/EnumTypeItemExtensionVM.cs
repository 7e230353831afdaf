/*
 * Public enum of the eleven extension item kinds returned by IExtensionItemBaseVM.TypeItem, from
 * DossierDasboard to GroupeDUtilisateur.
 */
namespace MyAdministrator.RUI.VueModele
{
    public enum EnumTypeItemExtensionVM
    {
        DossierDasboard,
        Dashboard,
        DossierDiffusion,
        Diffusion,
        Connexion,
        ConnexionDW,
        DossierModele,
        Modele,
        Etl,
        Programmation,
        GroupeDUtilisateur
    }
}
