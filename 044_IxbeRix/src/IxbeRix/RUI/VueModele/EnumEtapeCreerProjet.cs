/*
 * Enumerates two project-creation steps: choosing the server and project name, then connecting.
 */
namespace IxbeRix.RUI.VueModele
{
    public enum EnumEtapeCreerProjet
    {
        ChoixDuServeurNomProjet,
        Connexion
    }
}
