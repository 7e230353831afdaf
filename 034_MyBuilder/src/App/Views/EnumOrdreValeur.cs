/*
 * Two ordering choices: higher value (0) or lower value (1).
 */
namespace App.Views
{
    internal enum EnumOrdreValeur
    {
        ValeurSuperieure = 0,
        ValeurInferieure = 1,
    }
}
