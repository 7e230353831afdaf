/*
 * Defines four log categories with explicit values 0 to 3, starting with Journaux.
 */
namespace App.Views
{
    internal enum LogCategory
    {
        Journaux = 0,
        Attributs = 1,
        Langues = 2,
        Divers = 3,
    }
}
