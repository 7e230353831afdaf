/*
 * Declares four icon values, Icone1 to Icone4, numbered 0 to 3.
 */
namespace App.Views
{
    internal enum EnumIcone
    {
        Icone1 = 0,
        Icone2 = 1,
        Icone3 = 2,
        Icone4 = 3,
    }
}
