/*
 * Nine administrator menu entries, from Options to Journaux; their declaration order sets the
 * underlying integer values.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public enum EnumAdministratorMenuItem
    {
        Options,
        ConnexionsDistantes,
        ConnexionActiveDirectory,
        Groupes,
        Utilisateurs,
        Autorisations,
        Programmations,
        Extensions,
        Journaux
    }
}
