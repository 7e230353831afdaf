/*
 * Three user types: AvecLicence, SansLicence and ExterneSansLicence, numbered from zero.
 */
namespace MyAdministrator.RUI.VueModele
{
    public enum EnumTypeUtilisateurVM
    {
        AvecLicence,
        SansLicence,
        ExterneSansLicence
    }
}
