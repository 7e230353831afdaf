/*
 * Three licence filter choices: Tous, AvecLicence and SansLicence, as an internal enum.
 */
namespace App.Views
{
    internal enum LicenceFilter
    {
        Tous,
        AvecLicence,
        SansLicence
    }
}
