/*
 * Two import view modes, SelectionFichier and Apercu, in App.Views.
 */
namespace App.Views
{
    internal enum ImportMode
    {
        SelectionFichier,
        Apercu
    }
}
